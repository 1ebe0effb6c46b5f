/*
 * Walks a pooled pedestrian between two different random points of SuperMarket.PedestrianPos. Walk
 * places it at the start and picks the target; Update steps toward the target at speed units per
 * second and deactivates the object on arrival. PopOutPool can then start another walk. The static
 * counter goes up when a walk starts and down when one arrives.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 行人: a passer-by outside the market. It walks from one outdoor point to another along a
/// pedestrian path and goes back into SuperMarket's pool.
/// </summary>
public class MarketNpcPedestrain : MonoBehaviour
{
    public static int npcPedestrainrNumber = 0;

    public Animation Anim;
    public float speed = 67.5f;
    public float animSpeed = 1f;
    public int gender;

    MarketWaypoint target;

    void Start()
    {
        // Integer Random.Range excludes its upper bound, so gender is 0 or 1.
        gender = Random.Range(0, 2);
        Walk();
    }

    public void PopOutPool()
    {
        gameObject.SetActive(true);
        Walk();
    }

    void Walk()
    {
        List<MarketWaypoint> points = SuperMarket.Instance.PedestrianPos;
        // With fewer than two points no distinct target exists, so the pedestrian hides instead.
        if (points.Count < 2)
        {
            gameObject.SetActive(false);
            return;
        }
        npcPedestrainrNumber++;
        MarketWaypoint from = points[Random.Range(0, points.Count)];
        do
        {
            target = points[Random.Range(0, points.Count)];
        } while (target == from);
        transform.position = from.GetPos();
        if (Anim != null) Anim.CrossFade("Walk");
    }

    void Update()
    {
        if (target == null) return;
        Vector3 to = target.transform.position;
        // Keeps its own z, so only x and y move.
        to.z = transform.position.z;
        transform.position = Vector3.MoveTowards(transform.position, to, speed * Time.deltaTime);
        if ((transform.position - to).sqrMagnitude < 0.0001f)
        {
            // A null target stops Update from moving it until the next Walk.
            target = null;
            npcPedestrainrNumber--;
            gameObject.SetActive(false);
        }
    }
}
