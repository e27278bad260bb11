/*
 * Rejects the certificate chain, with a logged warning, if any certificate's end date is earlier
 * than the current game time. Otherwise it accepts the chain, including an empty one.
 */
using System;
using UnityEngine;
using BestHTTP;
using ZaldeTia;
using Org.BouncyCastle.Crypto.Tls;
using Org.BouncyCastle.Asn1.X509;

public class SSLVerifyer : ICertificateVerifyer
{
  public SSLVerifyer()
  {
  }

  public bool IsValid(Uri targetUri, X509CertificateStructure[] certs)
  {
    foreach (var cert in certs) {
      if ((DateTime)cert.EndDate.ToDateTime() < GameTime.Now.DateTimeOffset.DateTime) {
        Debug.LogWarning("SSL Certificate Expired: " + cert.EndDate.ToDateTime().ToString());
        return false;
      }
    }

    return true;
  }
}
