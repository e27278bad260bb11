using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using BestHTTP.SocketIO;
using Newtonsoft.Json;
using PlatformSupport.Collections.ObjectModel;
using UniLinq;
using UniPromise;
using UniRx;
using UnityEngine;
using BestHTTP.SocketIO.Events;
using BestHTTP.SocketIO.JsonEncoders;
using BestHTTP.SocketIO.Transports;
using Newtonsoft.Json.Converters;

namespace ZaldeTia
{
  public class SailsIO
  {
    /// <summary>
    /// Outgoing settings. Null fields are left out, so a request without data or headers sends no
    /// such keys. Auto adds a $type name wherever the runtime type differs from the declared one.
    /// </summary>
    private static JsonSerializerSettings JsonSettings = new JsonSerializerSettings
    {
      NullValueHandling  = NullValueHandling.Ignore,
      TypeNameHandling   = TypeNameHandling.Auto,
    };

    /// <summary>
    /// Incoming settings. No $type names are honoured when decoding server text.
    /// </summary>
    private static JsonSerializerSettings JsonDecodeSettings = new JsonSerializerSettings
    {
      NullValueHandling  = NullValueHandling.Ignore,
      TypeNameHandling   = TypeNameHandling.None,
    };

    /*
    *About Overriden JSON-encoder
    *We have to override default Json.Net encoder in SocketManager, 
    *because we actually emitting Array as 2nd argument of Emit function.
    *But the default encoder would encode it as NestedJSON. 
    *
    *For example :
    *[100,[{"verb":"post","data":{"ammount":10}}]] => 100 is the counter of packet.
    *
    *We actually need to encode it to :
    *[100,{"verb":"post","data":{"ammount":10}}]
    *
    *So that we created our own custom encoder.
    */
    public class JsonParser : IJsonEncoder
    {
      public List<object> Decode(string json)
      {
        return JsonConvert.DeserializeObject(json,JsonDecodeSettings) as List<object>;
      }

      public string Encode(List<object> obj)
      {
        return JsonConvert.SerializeObject(obj, Formatting.None, JsonSettings);
      }
    }

    /// <summary>
    /// The field names are the wire keys the server reads (method, url, headers, data), so renaming
    /// one changes the request format.
    /// </summary>
    [Serializable]
    public class RequestWrapper
    {
      public string method;
      public string url;
      public Dictionary<string, string> headers;
      public object data;

      public RequestWrapper(string method, string url, object data = null, Dictionary<string, string> headers = null)
      {
        this.method = method;
        this.url = url;
        this.data = data;
        this.headers = headers;
      }
    }

    /// <summary>
    /// Filled by Json.NET from the first element of a request's ack payload.
    /// </summary>
    public class AckWrapper
    {
      public object body;
      public Dictionary<string, string> headers;
      public int statusCode;

      public AckWrapper()
      {
      }
    }

    public class MessageWrapper<T>
    {
      public string verb;
      public int id;
      public T data;

      public MessageWrapper()
      {
      }
    }

    public Uri BaseUrl { get; protected set; }

    public bool IsConnected
    {
      get { return manager.Socket != null && manager.Socket.IsOpen; }
    }

    Dictionary<string, string> sailsQuery = new Dictionary<string, string>
    {
      { "__sails_io_sdk_version", "0.13.6" },
      { "__sails_io_sdk_platform", "csharp" },
      { "__sails_io_sdk_language", "unity" }
    };

    SocketManager manager;
    SocketOptions options;

    Action<Packet>       onDisconnect;
    Action<SocketIOException> onError;

    /// <summary>
    /// Nothing connects here, because AutoConnect is off. Connect() opens the socket only after its
    /// handlers are registered.
    /// </summary>
    public SailsIO(Uri baseUrl, Dictionary<string, string> handshakeQuery = null)
    {
      BaseUrl = baseUrl;

      handshakeQuery = handshakeQuery ?? new Dictionary<string, string>();
      var combinedQuery = handshakeQuery.Concat(sailsQuery);

      options = new SocketOptions();
      options.AutoConnect = false;
      // With reconnection off, a dropped socket stays closed. Callers learn of it through
      // DisconnectedAsPromise.
      options.Reconnection = false;
      options.Timeout = TimeSpan.FromSeconds(15);
      // The caller's pairs come before the SDK pairs, and Last() keeps the later value for a
      // duplicate key. So a caller passing __sails_io_sdk_platform=x still sends csharp.
      options.AdditionalQueryParams = new ObservableDictionary<string, string>(combinedQuery.GroupBy(
        kvp => kvp.Key,
        kvp => kvp.Value
      ).ToDictionary(
        g => g.Key,
        g => g.Last()
      ));
      options.ConnectWith = TransportTypes.WebSocket; //other transport types (polling) is not supported by sails

      manager = new SocketManager(new Uri(BaseUrl, "/socket.io/"), options);
      manager.Encoder = new JsonParser();
      // Payloads stay raw strings, which Request and DecodePacket parse themselves.
      manager.Socket.AutoDecodePayload = false;
    }

    //This function will open socket connection to server
    public Promise<SailsIO> Connect()
    {
      var deferred = new Deferred<SailsIO>();

      HTTPLogger.Log("=> " + BaseUrl + "\nEstablishing Socket Connection\n");
      // Only a successful connect resolves this promise. A timeout or error is reported through
      // ErrorAsObservable instead.
      manager.Socket.Once("connect", (socket, packet, args) =>
      {
        HTTPLogger.Log("<= " + BaseUrl + "\nSocket Connection Established\n");
        deferred.Resolve(this);
      });

      // Registered before Open() so that no early event is missed.
      RegisterDisconnect();
      RegisterTimeout();
      RegisterError();

      manager.Open();

      return deferred;
    }

    //Classifying every error occured in Socket traffic.
    //And report it to the caller. provided(Action<SocketIOException>) when calling SailsIO.ErrorAsObservable()
    protected void RegisterDisconnect()
    {
      // Once means only the first disconnect reaches onDisconnect.
      manager.Socket.Once("disconnect", (socket, packet, args) =>
      {
        HTTPLogger.Log("<= " + BaseUrl + "\nSocket Disconnected\n");

        if (onDisconnect != null) onDisconnect(packet);
      });
    }

    protected void RegisterTimeout()
    {
      manager.Socket.Once("connect_timeout", (socket, packet, args) =>
      {
        HTTPLogger.Log("<= " + BaseUrl + "\nSocket Timeout\n");
        if (onError != null) onError(new TimeoutSocketIOException("Socket Timeout"));
      });
    }

    protected void RegisterError()
    {
      manager.Socket.On("error", (socket, packet, args) =>
      {
        if (args.Length > 0)
        {
          var error = (Error)args[0];
          Debug.Log(error);
          // Status 0 marks a transport error, as opposed to a server reply status.
          if (onError != null) onError(new SocketIOException(0, error.Message));
        }
        else
        {
          Debug.LogError("Socket Error: " + packet.Payload);
        }
      });
    }

    // REST
    public Promise<AckWrapper> Get(string path, object json = null, Dictionary<string, string> headers = null)
    {
      return Request("get", path, json, headers);
    }

    public Promise<AckWrapper> Post(string path, object json = null, Dictionary<string, string> headers = null)
    {
      return Request("post", path, json, headers);
    }

    public Promise<AckWrapper> Put(string path, object json = null, Dictionary<string, string> headers = null)
    {
      return Request("put", path, json, headers);
    }

    public Promise<AckWrapper> Patch(string path, object json = null, Dictionary<string, string> headers = null)
    {
      return Request("patch", path, json, headers);
    }

    public Promise<AckWrapper> Delete(string path, object json = null, Dictionary<string, string> headers = null)
    {
      return Request("delete", path, json, headers);
    }

    //This function will return Promise, which holds AckWrapper data(HTTPConvention:, body, headers and statusCode)
    public Promise<AckWrapper> Request(string method, string path, object json = null, Dictionary<string, string> headers = null)
    {
      var promise = new Deferred<AckWrapper>();

      var data = new RequestWrapper(method, path, json, headers);

      // This throws synchronously instead of rejecting, so callers must check IsConnected or
      // catch.
      if (!IsConnected)
      {
        throw new Exception("Attempted to call " + path + " but socket is not connected!");
      }
      else
      {
        EmitLog(data);
        // The verb itself is the event name, and the RequestWrapper is the single argument.
        manager.Socket.Emit(
			    method,
			    (socket, packet, args) =>
			    {
			      EmitAckLog(data, socket, packet);

			      // The ack payload is a JSON array of the server's ack arguments, and the first
			      // one is the response.
			      var response = JsonConvert.DeserializeObject<AckWrapper[]>(packet.Payload); //default encoder was overriden, so we have to explicitely encoded the packet payload.
			      // Statuses 404, 420 and 423 map to the room exceptions. Any other status outside
			      // 200..304 rejects with the base SailsIOException.
			      if (IsSuccessfulResponse(response[0]))
			        promise.Resolve(response[0]);
            else
            {
              SailsIOException exception = null;
              if (response[0].statusCode == (int)HttpStatusCode.NotFound)
              {
                exception = new RoomNotFoundSailsIOException(response[0]);
              }
              else if (response[0].statusCode == 420)
              {
                exception = new RoomIsFullSailsIOException(response[0]);
              }
              else if(response[0].statusCode == 423)
              {
                exception = new RoomIsLockedSailsIOException(response[0]);
              }
              else
              {
                exception = new SailsIOException(response[0]);
              }
              promise.Reject(exception);
            }
			    },
			    data
			  );
      }

      return promise;
    }

    /* PUB / SUB, which is constantly listening to Server Events
     * We utilize UniRx so that connected Response action can be Disposed to same scope.
     * Kinda similar with Promise+Deferred. 
     */
    public IObservable<MessageWrapper<T>> On<T>(string eventName)
    {
      // Each subscription adds its own handler. Disposing removes only that callback.
      return Observable.Create<MessageWrapper<T>>(observer =>
      {
        SocketIOCallback callback = (socket, packet, args) =>
        {
          MessageLog(socket, packet);
          observer.OnNext(DecodePacket<T>(packet.Payload));
        };

        manager.Socket.On(eventName, callback);

        return Disposable.Create(() => manager.Socket.Off(eventName, callback));
      });
    }

    //PUB / SUB. This function listens for events only once, Do not process more events after the first occurence.
    public Promise<MessageWrapper<T>> Once<T>(string eventName)
    {
      var promise = new Deferred<MessageWrapper<T>>();

      manager.Socket.Once(eventName, (socket, packet, args) =>
      {
        MessageLog(socket, packet);
        promise.Resolve(DecodePacket<T>(packet.Payload));
      });

      return promise;
    }

    /// <summary>
    /// This removes every handler for the event, including those added by live On subscriptions.
    /// </summary>
    public void Off(string eventName)
    {
      manager.Socket.Off(eventName);
    }

    public Promise<Packet> DisconnectedAsPromise()
    {
      var promise = new Deferred<Packet>();
      // Each call adds another handler. All of them resolve on the first disconnect, but never
      // after Disconnect(), which unhooks the event first.
      onDisconnect += promise.Resolve;
      return promise;
    }

    public IObservable<SocketIOException> ErrorAsObservable()
    {
      var observable = Observable.FromEvent<SocketIOException>(
        handler => onError += handler,
        handler => onError -= handler
      );
      // Delivers errors on Unity's main thread, so subscribers may touch Unity objects.
      return observable.ObserveOnMainThread();
    }

    public void Disconnect()
    {
      // Unhooked before Close so a deliberate disconnect does not fire onDisconnect.
      manager.Socket.Off("disconnect");
      // Skips the close when already closed, so calling Disconnect twice only logs once.
      if (manager.State != SocketManager.States.Closed)
      {
        manager.Close();
        HTTPLogger.Log("=x " + BaseUrl + "\nSocket Closed\n");
      }
    }

    private bool IsSuccessfulResponse(AckWrapper ack)
    {
      return ack.statusCode >= 200 && ack.statusCode <= 304; //hackish, but basically just check if responded with status code Ok(200 or 201 or 304)
    }

    private void EmitLog(RequestWrapper data)
    {
    }

    private void EmitAckLog(RequestWrapper data, Socket socket, Packet packet)
    {
    }

    private void MessageLog(Socket socket, Packet packet)
    {
    }

    private MessageWrapper<T> DecodePacket<T>(string payload) // payload that needs to be DeCODED ( HTTPCONVENTION:::post,202,{data: {state: "RoundStart"},verb: "SEND_GAME_EVENT"})
    {
      //To deseriliaze Payload properly(It is Tuple),
      //We should manually remove HTML Convention Method and status code.

      int firstIndexOfData = payload.IndexOf(',') + 1;
      // Drops everything up to the first comma plus the final character. For example,
      // ["ev",{"x":1}] has length 14 and its comma at 5, so Substring(6, 7) gives {"x":1}. Event
      // names must contain no comma. With no comma at all, only the last character is removed.
      int lastIndex = payload.Length - firstIndexOfData - 1;
      string data = payload.Substring(firstIndexOfData, lastIndex); //Remove first part of Payload; post,200,<-----this-remove------>


      var settings = new JsonSerializerSettings();
      settings.TypeNameHandling = TypeNameHandling.Auto;

      var MessageData = JsonConvert.DeserializeObject<MessageWrapper<T>>(data, settings); //Deseriliaze Message;

      return MessageData;
    }
  }
}
