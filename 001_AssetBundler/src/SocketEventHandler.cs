/*
 * Manages one room over a SailsIO connection: creating, joining, leaving, locking and posting
 * messages to it. The constructor relays the socket's "room" events through a subject and keeps
 * UserIds in step with join and leave messages. All of these subscriptions, and the promises, are
 * held in one CompositeDisposable. Create or Join must succeed before Id, IsHost, Leave, Lock or
 * Emit are used, because they read the joined room's data. The handler disposes itself on a
 * disconnect, a socket error, leaving, or a failed create, join, lock or leave, and disposal nulls
 * the socket.
 */
using System;
using System.Collections.Generic;
using ZaldeTia;
using SocketIO;
using Newtonsoft.Json;
using UnityEngine;
using UniPromise;
using UniRx;

public class SocketEventHandler : System.IDisposable {
  protected int userId;
  protected CompositeDisposable resources;

  // Receive and relay
  private SailsIO sails;
  // Response data when joining a room
  private JoinedRoomSocketEvent data;
  // Accessed user.ids of every member of the room
  public List<int> UserIds { get; protected set; }
  // Relay raw event
  private Subject<SailsIO.MessageWrapper<SocketEvent>> eventSubject;

  public SocketEventHandler(SailsIO sails, int userId) {
    this.sails = sails;
    this.userId = userId;
    UserIds = new List<int>();
    eventSubject = new Subject<SailsIO.MessageWrapper<SocketEvent>>();
    resources = new CompositeDisposable();

    ObserveAndRelayMessageWrapper();
    ObserveJoinedThenUpdateUserIds();
    ObserveLeftThenUpdateUserIds();
    ObserveDisconnectedAndDispose();
    ObserveErrorThenCloseRoom();
  }


  // Getters
  // -----
  public int Id { get { return data.id; } }
  /// <summary>
  /// The first id in the joined room's member list is treated as the host.
  /// </summary>
  public bool IsHost { get { return data.userIds[0] == userId; } }
  public bool IsGuest { get { return !IsHost; } }
  /// <summary>
  /// False before a room is joined and after Dispose.
  /// </summary>
  public bool IsConnected { get { return sails != null && sails.IsConnected && data != null; } }


  // Socket event handlers
  // -----
  private string Url() {
    return "/socket/rooms";
  }
  private string Url(string action) {
    return string.Format("{0}/{1}", Url(), action);
  }

  public Promise<SocketEventHandler> Create() {
    if (!sails.IsConnected) {
      throw new System.Exception("You have to connect to a sever before creating a room!");
    }

    var body = new Dictionary<string, int>();
    body.Add("userId", userId);

    // The ack body becomes the room's data. A failure disposes this handler before ThrowOnFail.
    return sails.Post(Url(), body)
      .Done(ack => {
        data = JsonConvert.DeserializeObject<JoinedRoomSocketEvent>(ack.body.ToString());
      })
      .Select(r => this)
      .Fail(e => Dispose())
      .ThrowOnFail()
      .AddTo(resources);
  }

  public Promise<SocketEventHandler> Join(int id, JoinedRoomSocketEvent message = null) {
    // With no message given, a join event carrying this user's id is sent.
    message = message ?? new JoinedRoomSocketEvent(userId);
    return sails.Put(Url(id + ""), message)
      .Done(ack => {
        data = JsonConvert.DeserializeObject<JoinedRoomSocketEvent>(ack.body.ToString());
      })
      .Select(_ => this)
      .Fail(e => Dispose())
      .AddTo(resources);
  }

  public virtual Promise<Unit> Leave() {
    // The handler is disposed whether leaving succeeds or fails.
    return sails.Post(Url(Id + "/leave"), new LeftRoomSocketEvent(userId))
      .Select(m => Unit.Default)
      .Done(m => Dispose())
      .Fail(e => Dispose())
      .ThrowOnFail()
      .AddTo(resources);
  }

  public Promise<LockedRoomSocketEvent> Lock(List<int> permittedUserIds = null) {
    // Defaults to the current member list, so the lock admits everyone who is in the room now.
    permittedUserIds = permittedUserIds ?? UserIds;
    return sails.Post(Url(Id + "/lock"), new LockedRoomSocketEvent(userId, permittedUserIds))
      .Select(ack => JsonConvert.DeserializeObject<LockedRoomSocketEvent>(ack.body.ToString()))
      .Fail(e => Dispose())
      .ThrowOnFail()
      .AddTo(resources);
  }

  public void Emit(SocketEvent message) {
    // Posts to the room's emit action without returning or waiting for the acknowledgement.
    sails.Post(Url(Id + "/emit"), message);
  }

  // Only effective when this isn't disposed, because JS side will disconnect once it broadcasted
  public void Broadcast(SocketEvent message) {
    if (IsConnected) sails.Post(Url(Id + "/broadcast"), message);
  }

  public IObservable<SocketEvent> MessageAsObservable() {
    // Only events with the "messaged" verb pass, and subscribers are called on the main thread.
    return eventSubject.Where(msg => msg.verb == "messaged").Select(msg => msg.data).ObserveOnMainThread();
  }

  public virtual IObservable<JoinedRoomSocketEvent> JoinedAsObservable() {
    return MessageAsObservable().OfType<SocketEvent, JoinedRoomSocketEvent>();
  }

  public virtual IObservable<LeftRoomSocketEvent> LeftAsObservable() {
    var nonServerOriginEventObservable = MessageAsObservable().OfType<SocketEvent, LeftRoomSocketEvent>();
    // Server emit LeftRoomSocketEvent if connection between client and server is abruptly disconnected.
    // Therefore, it leaves from the previous room instantly.
    var serverOriginDisconnectedEventObservable = MessageAsObservable()
      .Where(m => m.from == SocketEvent.From.Server).Select(m => new LeftRoomSocketEvent(m));
    // Any server-origin message, whatever its type, is also turned into a leave for its senderId.
    return nonServerOriginEventObservable.Merge(serverOriginDisconnectedEventObservable);
  }

  public virtual IObservable<LockedRoomSocketEvent> LockedAsObservable() {
    return MessageAsObservable().OfType<SocketEvent, LockedRoomSocketEvent>();
  }

  public virtual IObservable<Unit> ClosedAsObservable() {
    // Reads the raw subject, so it is neither limited to "messaged" events nor moved to the main
    // thread.
    return eventSubject.Where(msg => msg.verb == "destroyed").Select(msg => Unit.Default);
  }

  public void Dispose() {
    resources.Dispose();
    eventSubject.Dispose();
    sails = null;
  }


  // Private utils
  // -----
  private void UpdateUserIds(RoomSocketEvent msg) {
    // Takes the event's own list rather than a copy.
    UserIds = msg.userIds;
  }


  // Idle state management
  // -----
  private void ObserveAndRelayMessageWrapper() {
    // Feeds every "room" event into the subject that all the other observables read from.
    sails.On<SocketEvent>("room").Subscribe(eventSubject).AddTo(resources);
  }
  private void ObserveJoinedThenUpdateUserIds() {
    JoinedAsObservable().Subscribe((msg) => UpdateUserIds(msg)).AddTo(resources);
  }
  private void ObserveLeftThenUpdateUserIds() {
    // Removes the first occurrence of the sender's id; List.Remove does nothing if the id is
    // absent.
    LeftAsObservable().Subscribe(m => UserIds.Remove(m.senderId)).AddTo(resources);
  }
  private void ObserveDisconnectedAndDispose() {
    sails.DisconnectedAsPromise().Done(p => Dispose()).AddTo(resources);
  }
  private void ObserveErrorThenCloseRoom() {
    sails.ErrorAsObservable().Subscribe(e => Dispose()).AddTo(resources);
  }
}
