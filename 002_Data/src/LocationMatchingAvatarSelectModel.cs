/*
 * Runs the avatar-choosing step of a two-user match over a shared socket room. The constructor
 * subscribes to room messages so that the partner's confirmed avatar and a proposal flag stay
 * current. Start loads the partner's avatar list and then waits until both sides report having it.
 * Propose then splits by role: the host creates the proposal through the API and broadcasts it,
 * while the guest waits for that broadcast. Waits from Confirm onward are held in
 * confirmationDisposables, and a disconfirm clears them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UniPromise;
using UniPromise.UniRxBridge;
using SocketIO;
using Api;

public class LocationMatchingAvatarSelectModel : LocationMatchingModel
{
    private LocationMatchingUserModel match;
    private AvatarModel userSelectedAvatar;
    /// <summary>
    /// Null until an avatar-confirmed message arrives, and reset to null by any disconfirm; Confirm
    /// resolves once it is set, and the host's Propose uses it as the target avatar.
    /// </summary>
    private AvatarModel matchConfirmedAvatar;

    /// <summary>
    /// Filled by Start; the selected and confirmed streams look avatars up here, so they depend on
    /// Start having resolved.
    /// </summary>
    private List<AvatarModel> matchAvatars;

    /// <summary>
    /// Kept apart from the base disposables so that Clear cancels only the pending confirm, propose
    /// and retry promises while the room subscriptions keep running.
    /// </summary>
    private CompositeDisposable confirmationDisposables = new CompositeDisposable();

    /// <summary>
    /// Set by an avatar-proposed message; the host's Propose waits for it before creating the
    /// proposal.
    /// </summary>
    private bool wasProposed;
    private bool matchReady;

    public LocationMatchingAvatarSelectModel ( LocationMatchingUserModel match, LocationMatchingModel matching ) : base ( matching )
    {
        if ( !room.IsConnected ) {
            throw new UnityEngine.UnityException ( "Room is not connected!" );
        }

        this.match = match;

        ConfirmedAsObservable ()
            .Subscribe ( a => matchConfirmedAvatar = a )
            .AddTo ( disposables );

        // A disconfirm from the partner resets the same state as a local Disconfirm but does not
        // broadcast again.
        DisconfirmedAsObservable ()
            .Subscribe ( _ => {
                matchConfirmedAvatar = null;
                wasProposed = false;
                confirmationDisposables.Clear ();
            } )
            .AddTo ( disposables );

        ProposeAsObservable ()
            .Subscribe ( _ => wasProposed = true )
            .AddTo ( disposables );
    }

    public bool IsRoomConnected { get { return room.IsConnected; } }

    /// <summary>
    /// The list-received notice is broadcast once after the list loads and again after the
    /// partner's notice arrives, so a partner that began listening after the first broadcast still
    /// gets one. If the wait fails, the whole model is disposed.
    /// </summary>
    public Promise<Unit> Start ()
    {
        return LocationMatchingApi.AvatarSelections ( match )
            .Done ( list => matchAvatars = list )
            .Done ( list => room.Broadcast( new AvatarListReceivedSocketEvent( user.Id ) ))
            .Then ( list => WaitForMatcherToGetAvatarList ().Fail( (e) => { Dispose(); } ))
            .Done ( _ => room.Broadcast( new AvatarListReceivedSocketEvent( user.Id ) ))
            .AddTo ( disposables );
    }

    /// <summary>
    /// An ObjectDisposedException while subscribing is returned as a rejected promise. Otherwise
    /// the flag is polled every frame, and the listener is disposed once the flag is seen.
    /// </summary>
    private Promise<Unit> WaitForMatcherToGetAvatarList ()
    {
        System.IDisposable localDispose;
        try {
            localDispose = AvatarListReceivedAsObservable()
                .Subscribe ( _ => matchReady = true )
                .AddTo ( disposables );
        }
        catch ( System.ObjectDisposedException e ) {
            return new RejectedPromise<Unit> ( e );
        }

        return Observable.EveryUpdate ()
            .Where ( _ => matchReady )
            .PromiseOnNext ()
            .Done ( _ => localDispose.Dispose () )
            .AsUnit ()
            .AddTo ( disposables );
    }

    public IObservable<AvatarModel> SelectedAsObservable ()
    {
        return room.MessageAsObservable ()
            .OfType<SocketEvent, AvatarSelectedSocketEvent> ()
            .Select ( m => matchAvatars.Find ( a => a.id == m.avatarId ) );
    }

    /// <summary>
    /// IDs match when both are null or both hold the same value: a null avatar ID against a message
    /// ID of 0 gives 0 == 0, but HasValue differs, so there is no match and the stream emits null.
    /// </summary>
    public IObservable<AvatarModel> ConfirmedAsObservable ()
    {
        return room.MessageAsObservable ()
            .OfType<SocketEvent, AvatarConfirmedSocketEvent> ()
            .Select ( m => matchAvatars.Find ( a => { var x = a.id ?? 0; var y = m.avatarId ?? 0; return x == y && a.id.HasValue == m.avatarId.HasValue; } ) );
    }

    public IObservable<AvatarDisconfirmedSocketEvent> DisconfirmedAsObservable ()
    {
        return room.MessageAsObservable ()
            .OfType<SocketEvent, AvatarDisconfirmedSocketEvent> ();
    }

    private IObservable<AvatarProposedSocketEvent> ProposeAsObservable ()
    {
        return room.MessageAsObservable ()
            .OfType<SocketEvent, AvatarProposedSocketEvent> ();
    }

    private IObservable<AvatarListReceivedSocketEvent> AvatarListReceivedAsObservable ()
    {
        return room.MessageAsObservable()
            .OfType<SocketEvent, AvatarListReceivedSocketEvent> ();
    }

    public Promise<LeftRoomSocketEvent> LeftAsPromise ()
    {
        return room.LeftAsObservable ()
            .PromiseOnNext ()
            .Done ( msg => room.Dispose () )
            .AddTo ( disposables );
    }

    public void Select ( AvatarModel selectedAvatar )
    {
        userSelectedAvatar = selectedAvatar;
        // id.Value throws if the avatar has no ID; the selection is only broadcast and leaves the
        // confirmation state untouched.
        room.Broadcast ( new AvatarSelectedSocketEvent ( user.Id, selectedAvatar.id.Value ) );
    }

    public Promise<Unit> Confirm ()
    {
        if ( userSelectedAvatar == null ) {
            throw new UnityEngine.UnityException ( "No Avatar Selected!" );
        }
        // The returned promise polls every frame for the partner's confirmation. It is dropped if
        // a disconfirm clears confirmationDisposables first.
        room.Broadcast ( new AvatarConfirmedSocketEvent ( user.Id, userSelectedAvatar.id ) );

        return Observable.EveryUpdate ()
            .Where ( _ => matchConfirmedAvatar != null )
            .PromiseOnNext ()
            .AsUnit ()
            .AddTo ( confirmationDisposables );
    }

    public void Disconfirm ()
    {
        matchConfirmedAvatar = null;
        wasProposed = false;
        confirmationDisposables.Clear ();
        room.Broadcast ( new AvatarDisconfirmedSocketEvent ( user.Id ) );
    }

    public Promise<LocationMatchingProposalModel> Propose ()
    {
        room.Broadcast ( new AvatarProposedSocketEvent ( user.Id ) );

        // Only the host calls the API, with its own avatar as the source. A conflict disconfirms,
        // which sends both sides back to confirmation.
        if ( room.IsHost ) {
            return Observable.EveryUpdate ()
                .Where ( _ => wasProposed )
                .PromiseOnNext ()
                .AddTo ( confirmationDisposables )
                .Then ( _ => LocationMatchingProposalModel.Create ( userSelectedAvatar, matchConfirmedAvatar ) )
                .Done ( proposal => room.Broadcast ( new AvatarProposedResultSocketEvent ( user.Id, proposal.Data ) ) )
                .Conflict ( msg => Disconfirm () )
                .AddTo ( confirmationDisposables );
        }
        else {
            return room.MessageAsObservable ()
                .OfType<SocketEvent, AvatarProposedResultSocketEvent> ()
                .PromiseOnNext ()
                .Select ( msg => new LocationMatchingProposalModel ( msg.proposal ) )
                .AddTo ( confirmationDisposables );
        }
    }

    /// <summary>
    /// The boolean result is broadcast for the other side's WaitForRetry; a conflict resets
    /// confirmation.
    /// </summary>
    public Promise<bool> Retry ( LocationMatchingProposalModel proposal, bool useCrystal )
    {
        return proposal.Retry ( useCrystal )
            .Done ( result => room.Broadcast( new AvatarProposedRetrySocketEvent( user.Id, result )) )
            .Conflict ( msg => Disconfirm () )
            .AddTo ( confirmationDisposables );
    }

    public Promise<bool> WaitForRetry ()
    {
        return room.MessageAsObservable ()
            .OfType<SocketEvent, AvatarProposedRetrySocketEvent> ()
            .PromiseOnNext ()
            .Select ( msg => msg.result )
            .AddTo ( confirmationDisposables );
    }

    public Promise<Unit> CancelRetry ( LocationMatchingProposalModel proposal )
    {
        // Confirmation is reset only after the cancel succeeds.
        return proposal.Cancel ()
            .Done ( _ => Disconfirm () )
            .AddTo ( confirmationDisposables );
    }

    public override void Dispose ()
    {
        confirmationDisposables.Dispose ();
        base.Dispose ();
    }
}
