/*
 * Answers an authentication challenge. It loads or creates a per-install identifier, derives a
 * password from it, the shared secret and the server's nonce, sets both as credentials and sends
 * the request again. It can also read the message field from a JSON error body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

using BestHTTP;
using BestHTTP.Authentication;
using BestHTTP.Extensions;
using Newtonsoft.Json;

using ZaldeTia;
using ZaldeTia.UnityDataPath;

public class AuthResponse : HTTPErrorResponse
{
  private List< HeaderValue > authHeader;

  public AuthResponse(HTTPErrorResponse res) : base(res)
  {
  }

  public void Challenge(string sharedSecret)
  {
    var udid = FindUdid();
    var password = GeneratePassword(udid, sharedSecret);

    this.Request.bhRequest.Credentials = new Credentials(udid, password);
    this.Request.Send();
  }

  public string ConflictMessage()
  {
    // The Dictionary indexer throws KeyNotFoundException when the body has no message key.
    var res = JsonConvert.DeserializeObject < Dictionary < string, string > >(bhResponse.DataAsText);
    return res["message"];
  }

  /**
   * Helper
   */

  private string AuthHeader(string key)
  {
    // The www-authenticate header is parsed on first use, and the parsed values are reused for
    // later lookups.
    authHeader = authHeader 
      ?? new WWWAuthenticateHeaderParser(this.Headers["www-authenticate"][0]).Values;

    return authHeader.Find(x => x.Key.Equals(key)).Value;
  }

  private string FindUdid()
  {
    string udid;
    // The identifier is kept encrypted on disk. If the file is missing, a new GUID is generated,
    // written and given file protection; otherwise it is read back.
    string filePath = DataPath.InternalFilesPath + "/zaldetia.dat";

    if (File.Exists(filePath)) {
      udid = AESEncryption.Decrypt(File.ReadAllText(filePath));
    } else {
      udid = Guid.NewGuid().ToString();
      File.WriteAllText(filePath, AESEncryption.Encrypt(udid));
      iOSFilePermission.SetFilePermission(filePath, iOSFilePermission.ProtectionType.Complete);
    }

    if (udid == null || udid == String.Empty || udid == "0") {
      throw new Exception("Failed to access unique identifier");
    }

    return udid;
  }

  private string GeneratePassword(string udid, string sharedSecret)
  {
    var hmac = new HMACSHA256(Encoding.ASCII.GetBytes(sharedSecret));
    // HMAC-SHA256 over the ASCII bytes of identifier plus nonce gives 32 bytes, which become 64
    // hex digits, so PadLeft(32) changes nothing.
    var hashBytes = hmac.ComputeHash(Encoding.ASCII.GetBytes(udid + this.AuthHeader("nonce")));

    var hex = string.Empty;
    for (int i = 0; i < hashBytes.Length; i++) {
      hex += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
    }
    hex = hex.PadLeft(32, '0');

    return hex;
  }
}
