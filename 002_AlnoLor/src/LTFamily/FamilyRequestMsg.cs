using LTNet;

namespace LTFamily
{
    /// <summary>
    /// Body of FamilyCreateRequest (module 0xa0401): the new family's name.
    /// </summary>
    public class FamilyCreationRequestMsg
    {
        public string familyName;

        public FamilyCreationRequestMsg(string name)
        {
            familyName = name;
        }

        public void Serialize(DataStream writer)
        {
            writer.WriteString8(familyName);
        }
    }

    /// <summary>
    /// Body of FamilyApplyRequest (module 0xa0402): the id of the family applied to.
    /// </summary>
    public class FamilyApplyRequestMsg
    {
        public int familyId;

        public FamilyApplyRequestMsg(int id)
        {
            familyId = id;
        }

        public void Serialize(DataStream writer)
        {
            writer.WriteInt32(familyId);
        }
    }
}
