/*
 * Exception type that RequestAsPromise rejects with on a conflict response.
 */
using System;

public class ServerConflict : Exception {
  public ServerConflict(string message) : base(message) { }
}
