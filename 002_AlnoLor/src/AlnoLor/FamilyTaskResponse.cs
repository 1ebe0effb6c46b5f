/*
 * Replaces FamilyInfoMgr's task list with the tasks in the response and passes it to the open-task
 * callback if one is set. It then signals FamilyNetTip's finish callback and closes the tip, and
 * it runs even when no FamilyNetTip is open.
 */
namespace AlnoLor
{
    using DalsaVan;
    using LTFamily;
    using LTNet;
    using System.Collections.Generic;

    public class FamilyTaskResponse : Response
    {
        public IData content;

        public override void Deserialize(DataStream reader)
        {
            // The list is cleared in place, so the reference taken next is the same object the
            // callback receives.
            Singleton<FamilyInfoMgr>.Instance.mFamilyTask.Clear();
            List<FamilyTask> mFamilyTask = Singleton<FamilyInfoMgr>.Instance.mFamilyTask;
            // A byte count, so at most 255 tasks.
            byte num = reader.ReadByte();
            for (int i = 0; i < num; i++)
            {
                FamilyTask item = new FamilyTask();
                item.taskType = reader.ReadByte();
                item.currentNum = reader.ReadInt32();
                item.sumNum = reader.ReadInt32();
                item.numPersubmit = reader.ReadByte();
                item.desc = reader.ReadString8();
                mFamilyTask.Add(item);
            }
            if (Singleton<FamilyInfoMgr>.Instance.openTaskCallback != null)
            {
                Singleton<FamilyInfoMgr>.Instance.openTaskCallback(mFamilyTask);
            }
            if ((FamilyNetTip.instance != null) && (FamilyNetTip.instance.finishCallback != null))
            {
                FamilyNetTip.instance.finishCallback(0xa080f);
            }
            FamilyNetTip.Close();
        }
    }
}
