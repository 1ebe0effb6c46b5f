/// <summary>
/// Holds one NPC bubble text entry: its bubble type, key and content.
/// </summary>
public class MarketNpcBubbleText {

	public NpcBubbleType npcType;
	public NpcBubbleKey key;
	public string content;
}
