/*
 * Exception types for socket failures, each carrying a numeric status code (zero for timeouts).
 * SailsIO.Request maps a failed acknowledgement to one of them: 404, 420 and 423 get the three
 * room subclasses, which add no state, only a type to catch; other codes get the plain
 * SailsIOException.
 */
using System;

namespace ZaldeTia
{
  public class SocketIOException : Exception
  {
    public readonly int StatusCode;

    public SocketIOException(int statusCode, string message) : base(message)
    {
      StatusCode = statusCode;
    }
  }

  public class TimeoutSocketIOException : SocketIOException
  {
    public TimeoutSocketIOException(string message) : base(0, message)
    {
    }
  }

  public class SailsIOException : SocketIOException
  {
    /// <summary>
    /// The status and message come from the acknowledgement, so body must hold a string or null or
    /// the cast throws.
    /// </summary>
    public SailsIOException(SailsIO.AckWrapper ack) : base(ack.statusCode, (string)ack.body)
    {
  
    }
  }

  public class RoomNotFoundSailsIOException : SailsIOException
  {
    public RoomNotFoundSailsIOException(SailsIO.AckWrapper ack) : base(ack)
    {
    }
  }

  public class RoomIsFullSailsIOException : SailsIOException
  {
    public RoomIsFullSailsIOException(SailsIO.AckWrapper ack) : base(ack)
    {

    }
  }

  public class RoomIsLockedSailsIOException : SailsIOException
  {
    public RoomIsLockedSailsIOException(SailsIO.AckWrapper ack) : base(ack)
    {
      
    }
  }
}
