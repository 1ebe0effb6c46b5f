/*
 * Moves a truck in local space from the first road point to the last at a fixed speed. It then
 * deactivates the truck and clears its points, so the truck stays idle until popTruck sets it up
 * again.
 */
using UnityEngine;

/// <summary>货车: drives along the points of a road, then waits hidden in the pool.</summary>
public class MarketTruckMove : MonoBehaviour
{
    public float speed = 120f;

    GameObject[] points;
    int index;

    public void Setup(GameObject[] pathPoints)
    {
        points = pathPoints;
        // The index starts at 1 because popTruck places the truck on point 0.
        index = 1;
        AudioSource audio = GetComponent<AudioSource>();
        if (audio != null) audio.mute = !MoveTruckIns.GetInstance().musicOn;
    }

    public void popTruck(GameObject[] pathPoints)
    {
        Setup(pathPoints);
        transform.localPosition = points[0].transform.localPosition;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (points == null) return;
        if (index >= points.Length)
        {
            points = null;
            gameObject.SetActive(false);
            return;
        }
        Vector3 to = points[index].transform.localPosition;
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, to, speed * Time.deltaTime);
        // A point counts as reached within 0.01 units.
        if ((transform.localPosition - to).sqrMagnitude < 0.0001f) index++;
    }
}
