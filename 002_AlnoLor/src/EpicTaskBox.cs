/*
 * Shows one point box on the task tab: the points it needs, closed or opened art, and a shake
 * animation while it can be opened. Refresh compares the box's threshold with the manager's daily
 * points for kind 1 or weekly points for kind 2. OnOpen asks the manager to open the box and
 * redraws from the callback.
 */
using UnityEngine;
public class EpicTaskBox : MonoBehaviour
{
    public UILabel boxPoint;
    public UISprite closedBox;
    public UISprite openedBox;
    public Animation boxAnim;
    private int boxId;
    private EpicTaskPointBox data;
    public void Setup(EpicTaskPointBox data)
    {
        this.data = data;
        this.boxId = data.id;
        this.Refresh();
    }
    private void Refresh()
    {
        this.boxPoint.text = this.data.point.ToString();
        bool flag = EpicGiftManager.instance.CheckBoxIsGet(this.boxId, this.data.kind);
        this.closedBox.alpha = ((!flag) ? 1f : 0f);
        this.openedBox.alpha = ((!flag) ? 0f : 1f);
        bool flag2 = false;
        // Take a kind 1 box needing 40 that is not yet taken. With dailyPoint at 45 it shakes, and
        // at 30 any running shake stops. Kinds other than 1 and 2 never shake.
        if (!flag)
        {
            if (this.data.kind == 1)
            {
                if (this.data.point <= EpicGiftManager.instance.dailyPoint)
                {
                    flag2 = true;
                }
            }
            else if (this.data.kind == 2 && this.data.point <= EpicGiftManager.instance.weeklyPoint)
            {
                flag2 = true;
            }
            if (flag2)
            {
                this.boxAnim.Play("BoxShake");
            }
            else if (this.boxAnim.isPlaying)
            {
                this.boxAnim.Stop();
            }
        }
        else if (this.boxAnim.isPlaying)
        {
            this.boxAnim.Stop();
        }
    }
    private void OnOpen()
    {
        // Before Setup there is no data, so a press does nothing.
        if (this.data != null)
        {
            EpicGiftManager.instance.OpenTaskBox(this.boxId, delegate
            {
                this.Refresh();
            });
        }
    }
}
