using System.Collections.Generic;

namespace Data
{
    /// <summary>
    /// スロットマシン情報
    /// </summary>
    public class SlotMachine
    {
        /// <summary>
        /// ID
        /// </summary>
        public int id;

        /// <summary>
        /// 紐づくマスタ情報EvtSlotMachineのid
        /// </summary>
        public int evtSlotMachineId;

        /// <summary>
        /// チャージ済み回数
        /// </summary>
        public int chargeCount;

        /// <summary>
        /// 最終チャージ時刻
        /// </summary>
        public GameTime? lastChargedAt;

        /// <summary>
        /// 残ボーナス数
        /// </summary>
        public List<int> remainPrizeIds;
    }

    /// <summary>
    /// A play returns only this id. It is not nullable, so an unset value reads as zero.
    /// </summary>
    public class SlotMachinePlayResult
    {
        /// <summary>
        /// 紐づくマスタ情報EvtSlotMachinePrizeRateのid
        /// </summary>
        public int evtSlotMachinePrizeId;
    }
}
