/*
 * Fills the shared FamilyInfo held by FamilyInfoMgr in place, in wire order. It then passes the
 * info to RefreshInfo, the optional refresh callback and FamilyNetTip's finish callback before
 * closing the tip. Unlike the list and member responses, it runs whether or not a FamilyNetTip is
 * open, and it never calls the base Deserialize.
 */
namespace AlnoLor
{
    using DalsaVan;
    using LTFamily;
    using LTNet;
    using System.Collections.Generic;

    public class FamilyInfoResponse : Response
    {
        public IData content;

        public override void Deserialize(DataStream reader)
        {
            // The object is changed in place, not replaced, so every holder of this reference sees
            // the new values.
            FamilyInfo mFamilyInfo = Singleton<FamilyInfoMgr>.Instance.mFamilyInfo;
            mFamilyInfo.familyRank = reader.ReadInt32();
            mFamilyInfo.id = reader.ReadInt32();
            mFamilyInfo.leaderId = reader.ReadUInt64();
            // A byte count of second-leader ids; with zero, an existing list is emptied and a null
            // list stays null.
            byte num = reader.ReadByte();
            if (mFamilyInfo.secondLeaders != null)
            {
                mFamilyInfo.secondLeaders.Clear();
            }
            for (int i = 0; i < num; i++)
            {
                // The list is created on first use and emptied before the ids are appended.
                if (mFamilyInfo.secondLeaders == null)
                {
                    mFamilyInfo.secondLeaders = new List<ulong>();
                }
                mFamilyInfo.secondLeaders.Add(reader.ReadUInt64());
            }
            mFamilyInfo.name = reader.ReadString8();
            mFamilyInfo.level = reader.ReadByte();
            mFamilyInfo.memberAmount = reader.ReadInt16();
            mFamilyInfo.memberAmountLimit = reader.ReadInt16();
            mFamilyInfo.leaderName = reader.ReadString8();
            mFamilyInfo.prosperity = reader.ReadInt32();
            // The same variable is reused for the news count, which comes only after all the fixed
            // fields.
            num = reader.ReadByte();
            // News is replaced by a fresh list every time; the second-leader list is emptied in place.
            mFamilyInfo.familyNews = new List<string>();
            for (int j = 0; j < num; j++)
            {
                mFamilyInfo.familyNews.Add(reader.ReadString8());
            }
            Singleton<FamilyInfoMgr>.Instance.RefreshInfo(mFamilyInfo);
            if (Singleton<FamilyInfoMgr>.Instance.refreshFamilyInfoCallback != null)
            {
                Singleton<FamilyInfoMgr>.Instance.refreshFamilyInfoCallback(mFamilyInfo);
            }
            if ((FamilyNetTip.instance != null) && (FamilyNetTip.instance.finishCallback != null))
            {
                FamilyNetTip.instance.finishCallback(0x321);
            }
            FamilyNetTip.Close();
        }
    }
}
