// Stands in for BestHTTP's ICertificateVerifyer (in its copy of BouncyCastle): decides whether a server's certificate chain is accepted.
using System;
using Org.BouncyCastle.Asn1.X509;

namespace Org.BouncyCastle.Crypto.Tls
{
	public interface ICertificateVerifyer
	{
		bool IsValid(Uri targetUri, X509CertificateStructure[] certs);
	}
}
