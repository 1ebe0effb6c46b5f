/*
 * Replaces FamilyInfoMgr's family list with the entries in the response, then reports completion
 * through FamilyNetTip's finish callback and closes the tip. Nothing is read or cleared when no
 * FamilyNetTip is open.
 */
namespace AlnoLor
{
    using DalsaVan;
    using LTFamily;
    using LTNet;

    public class FamilyGetListResponse : Response
    {
        public IData content;

        public override void Deserialize(DataStream reader)
        {
            if (FamilyNetTip.instance == null)
            {
                return;
            }
            Singleton<FamilyInfoMgr>.Instance.mFamilyItem.Clear();
            // Both paging values are read only to advance the stream; they are not stored.
            short last = reader.ReadInt16();
            short total = reader.ReadInt16();
            // The entry count is a byte, so at most 255 families arrive per response.
            byte totalNum = reader.ReadByte();
            for (int i = 0; i < totalNum; i++)
            {
                FamilyItem item = new FamilyItem();
                item.ranking = reader.ReadInt16();
                item.id = reader.ReadInt32();
                item.name = reader.ReadString8();
                item.level = reader.ReadByte();
                item.memberAmount = reader.ReadInt32();
                item.memberAmountLimit = reader.ReadInt32();
                item.creatorId = reader.ReadUInt64();
                Singleton<FamilyInfoMgr>.Instance.mFamilyItem.Add(item);
            }
            if (FamilyNetTip.instance != null && FamilyNetTip.instance.finishCallback != null)
            {
                FamilyNetTip.instance.finishCallback(800);
            }
            FamilyNetTip.Close();
        }
    }
}
