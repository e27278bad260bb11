/*
 * Batches slot requests (utilize, complete, collect) that arrive in quick bursts and sends them to
 * FacilitySlotModel as grouped calls. The static entry points add a request to the single
 * instance's queue, stamp the time and enable the component. Update waits until 0.5 s pass with no
 * new request, then drains the queue into ActionTasks and disables itself again. Each task holds a
 * run of consecutive requests that share an action. It passes their slots to the matching
 * FacilitySlotModel call, and when that call reports Done it runs every request's onSuccess and
 * removes itself from tasks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SlotRequestQueue : MonoBehaviour {
    private enum SlotAction
    {
        Utilize,
        Complete,
        Collect,
    }

    private struct ActionRequest {
        public SlotAction slotAction;

        public FacilitySlotModel slot;

        public Action onSuccess;
    }

    private class ActionTask {
        private List<ActionRequest> requests;
        private Action<ActionTask> onComplete;

        public ActionTask(List<ActionRequest> requests) {
            this.requests = requests;
        }

        public void Execute(Action<ActionTask> onComplete) {
            this.onComplete = onComplete;

            // Dequeue never returns an empty list, so element 0 exists, and every request in the
            // list shares its action.
            var target = requests[0].slotAction;
            var slots = new List<FacilitySlotModel>();
            foreach (var request in requests) {
                // Complete requests are left out of the sent slot list while a layout edit target
                // exists, or when the slot is already completed. OnRequestComplete still runs
                // their onSuccess, because it walks all requests.
                if (target == SlotAction.Complete) {
                    if (IngameController.Layout.EditTarget != null) { continue; }
                    if (request.slot.completed) { continue; }
                }
                slots.Add(request.slot);
            }
            switch (target) {
                case SlotAction.Utilize:
                    FacilitySlotModel.Utilize(slots)
                        .Done(_ => OnRequestComplete());
                    break;
                case SlotAction.Complete:
                    FacilitySlotModel.Complete(slots)
                        .Done(_ => OnRequestComplete());
                    break;
                case SlotAction.Collect:
                    FacilitySlotModel.Collect(slots)
                        .Done(_ => OnRequestComplete());
                    break;
            }
        }

        private void OnRequestComplete() {
            foreach (var elem in requests) {
                if (elem.onSuccess != null) {
                    elem.onSuccess();
                }
            }
            // The callback given by RequestAction removes this task from the running tasks list.
            onComplete(this);
        }
    }

    private static SlotRequestQueue instance;

    /// <summary>
    /// The quiet period, in seconds, that must pass after the last enqueue before the queue is
    /// drained.
    /// </summary>
    private const float PendingTime = 0.5f;

    private Queue<ActionRequest> requests = new Queue<ActionRequest>();
    /// <summary>
    /// Holds tasks from the moment they are sent until their Done callback removes them.
    /// </summary>
    private List<ActionTask> tasks = new List<ActionTask>();
    private float lastQueueTime;

    /// <summary>
    /// Counts only requests still waiting in the queue. Requests already moved into tasks are not
    /// included.
    /// </summary>
    public static int RequestCount {
        get {
            if (instance == null) { return 0; }
            return instance.requests.Count;
        }
    }

    /// <summary>
    /// The component starts disabled, so Update does not run until the first Enqueue enables it.
    /// </summary>
    void Awake() {
        instance = this;

        Deativevate();
    }

    void Update() {
        // Example: requests at t=1.0 and t=1.3 set lastQueueTime to 1.3, so both are drained on
        // the first frame at or after t=1.8.
        if (Time.time - lastQueueTime >= PendingTime) {
            // キューにリクエストが溜まり次第、順次タスクに移していく
            RequestAction();
        }
    }

    private void Activate() {
        enabled = true;
    }

    private void Deativevate() {
        enabled = false;
    }

    public static void Utilize(FacilitySlotModel slot, Action onSuccess) {
        if (instance == null) { return; }
        instance.Enqueue(SlotAction.Utilize, slot, onSuccess);
    }

    public static void Complete(FacilitySlotModel slot, Action onSuccess) {
        if (instance == null) { return; }
        instance.Enqueue(SlotAction.Complete, slot, onSuccess);
    }

    public static void Collect(FacilitySlotModel slot, Action onSuccess) {
        if (instance == null) { return; }
        instance.Enqueue(SlotAction.Collect, slot, onSuccess);
    }

    private void Enqueue(SlotAction slotAction, FacilitySlotModel slot, Action onSuccess) {
        Activate();

        lastQueueTime = Time.time;
        requests.Enqueue(new ActionRequest() {
            slotAction = slotAction,
            slot = slot,
            onSuccess = onSuccess,
        });
    }

    /// <summary>
    /// Removes the leading run of same-action requests. For a queue of Utilize, Utilize, Collect,
    /// Utilize, the calls return [Utilize, Utilize], then [Collect], then [Utilize]. Peek requires
    /// a non-empty queue, which RequestAction checks before each call.
    /// </summary>
    private List<ActionRequest> Dequeue() {
        var dequeue = new List<ActionRequest>();
        var p_req = requests.Peek();
        var p_action = p_req.slotAction;
        while (p_req.slotAction == p_action)
        {
            dequeue.Add(requests.Dequeue());
            if (requests.Count == 0) { break; }
            p_req = requests.Peek();
        }
        return dequeue;
    }

    private void RequestAction() {
        while (requests.Count > 0) {
            // 送るIDを格納
            var dequeue = Dequeue();
            var task = new ActionTask(dequeue);
            tasks.Add(task);
            task.Execute((t) => tasks.Remove(t));
        }

        // リクエストがすべてタスクに移ったら非アクティブ
        Deativevate();
    }
}
