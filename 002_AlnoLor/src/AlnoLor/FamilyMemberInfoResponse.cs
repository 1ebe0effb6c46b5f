/*
 * Rebuilds FamilyInfoMgr's member list from the response and passes it to openFamilMemberCallback.
 * The tip is closed before parsing, and nothing is read when no FamilyNetTip is open.
 */
namespace AlnoLor
{
    using DalsaVan;
    using LTFamily;
    using LTNet;

    public class FamilyMemberInfoResponse : Response
    {
        public IData content;

        public override void Deserialize(DataStream reader)
        {
            if (FamilyNetTip.instance == null)
            {
                return;
            }
            FamilyNetTip.Close();
            Singleton<FamilyInfoMgr>.Instance.mFamilyMember.Clear();
            // A zero or negative Int16 count leaves the list empty, because the loop does not run.
            short num = reader.ReadInt16();
            // This is the list just cleared; items are appended to it in place.
            System.Collections.Generic.List<FamilyMember> mFamilyMember = Singleton<FamilyInfoMgr>.Instance.mFamilyMember;
            for (int i = 0; i < num; i++)
            {
                FamilyMember item = new FamilyMember();
                item.id = reader.ReadUInt64();
                item.faceIcon = reader.ReadInt32();
                item.name = reader.ReadString8();
                item.vip = reader.ReadByte();
                item.level = reader.ReadInt16();
                item.job = reader.ReadByte();
                item.prosperity = reader.ReadInt32();
                // Each record is read field by field in this fixed wire order; a change in order
                // would misread every later record.
                item.timeLastLogin = reader.ReadInt32();
                mFamilyMember.Add(item);
            }
            Singleton<FamilyInfoMgr>.Instance.openFamilMemberCallback(Singleton<FamilyInfoMgr>.Instance.mFamilyMember);
        }
    }
}
