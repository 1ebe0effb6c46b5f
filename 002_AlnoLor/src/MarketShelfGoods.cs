using UnityEngine;

/********************************
 * 描述：货架
 * ******************************/
public class MarketShelfGoods : MonoBehaviour {
}
