/*
 * Client calls for the slot machine event. Current fetches the machine data. Play and FreePlay
 * send the event's id and reduce the reply to the prize id, while Charge sends the same id and
 * drops the reply to Unit.
 */
using UnityEngine;
using UniRx;
using Data;
using UniRx.Async.Triggers;
using UniPromise;

namespace Api
{
  public class SlotMachineApi : ServerApi
  {
    const string path = "/api/slot_machine";

    public static Promise<Data.SlotMachine> Current()
    {
      // The server data is returned unmapped as Data.SlotMachine.
      return ServerApi.Get<Data.SlotMachine>(path);
    }

    public static Promise<int> Play(SlotMachineModel slotMachine)
    {
      var param = new WWWForm();
      param.AddField("evt_slot_machine_id", slotMachine.Evt.id);

      // Only evtSlotMachinePrizeId is kept from the play result.
      return ServerApi
        .Post<Data.SlotMachinePlayResult>($"{path}/play", param)
        .Select(d => d.evtSlotMachinePrizeId);
    }

    public static Promise<int> FreePlay(SlotMachineModel slotMachine)
    {
      var param = new WWWForm();
      param.AddField("evt_slot_machine_id", slotMachine.Evt.id);

      // Uses the same form and mapping as Play, sent to free_play.
      return ServerApi
        .Post<Data.SlotMachinePlayResult>($"{path}/free_play", param)
        .Select(d => d.evtSlotMachinePrizeId);
    }

    public static Promise<Unit> Charge(SlotMachineModel slotMachine)
    {
      var param = new WWWForm();
      param.AddField("evt_slot_machine_id", slotMachine.Evt.id);

      return ServerApi.Patch($"{path}/charge", param).AsUnit();
    }
  }
}
