/*
 * Reads the base header, then shows an info toaster about a newly created family; no further
 * fields are read.
 */
namespace AlnoLor
{
    using LTNet;

    public class FamilyCreationResponse : Response
    {
        public IData content;

        public override void Deserialize(DataStream reader)
        {
            base.Deserialize(reader);
            ToasterHelper.ShowInfoToaster(string.Format("成功创建了[ff0000]{0}[-]家族,快点击木屋查看吧", "123"));
        }
    }
}
