/*
 * Describes one epic task from config: its id, kind, record type, name key, point reward and
 * times. It looks up its progress record by id through EpicGiftManager.
 */
using UnityEngine;
public class EpicTask
{
	private EpicTaskData data;
	public int id;
	public int kind;
	public int recordType;
	public string taskName;
	public int point;
	public int times;
	public EpicTaskData TaskData
	{
		get
		{
			if (this.data == null)
			{
				this.data = EpicGiftManager.instance.GetTaskData(this.id);
			}
			return EpicGiftManager.instance.GetTaskData(this.id);
		}
	}
}
