/*
 * Strategy for moving a field object: it reports readiness, whether rotation and putback are
 * possible, and the target and its position, and it handles OK, cancel, angle change, putback and
 * drag updates coming from TransferUI.
 */
using UnityEngine;

public interface TransferStrategy
{
    bool IsReady { get; }
    bool IsRotatable { get; }
    bool IsPutbackable { get; }
    FieldObject Target { get; }
    Vector3 TargetPosition { get; }

    void Initialize();
    void OnOK(TransferUI transfer);
    void OnCancel(TransferUI transfer);
    void OnChangeAngle(TransferUI transfer);
    void OnPutback(TransferUI transfer);
    void OnDragUpdated(Vector2 dragPos);
}
