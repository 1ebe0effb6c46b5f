// Stand-in for the iTween plug-in's path component (iTweenPath) and the one iTween call the game
// makes (MoveTo along a path): a path is a named list of points, kept in a static table; MoveTo adds
// a component that walks the object along the points at a speed, once or looping. It turns nothing
// to face the way (orienttopath and axis are read and not applied).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    public static Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>();

    public static Vector3[] GetPath(string requestedName)
    {
        iTweenPath path;
        return paths.TryGetValue(requestedName, out path) ? path.nodes.ToArray() : null;
    }
}

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
    }

    Vector3[] path;
    float speed;
    bool loop;
    int next;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Moves target along args["path"] at args["speed"] units a second; loopType "loop" starts over at the end.
    /// With movetopath false the target starts on the first point.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.path = (Vector3[])args["path"];
        tween.speed = System.Convert.ToSingle(args["speed"]);
        tween.loop = "loop".Equals(args["loopType"]);
        if (false.Equals(args["movetopath"]))
        {
            target.transform.position = tween.path[0];
            tween.next = 1;
        }
    }

    void Update()
    {
        float step = speed * Time.deltaTime;
        while (step > 0f && next < path.Length)
        {
            Vector3 to = path[next] - transform.position;
            if (to.magnitude > step)
            {
                transform.position += to.normalized * step;
                return;
            }
            transform.position = path[next];
            step -= to.magnitude;
            next++;
            if (next == path.Length && loop)
            {
                transform.position = path[0];
                next = 1;
                return;
            }
        }
        if (next >= path.Length) Destroy(this);
    }
}
