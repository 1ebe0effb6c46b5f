using UnityEngine;

/// <summary>
/// An arrow that bounces beside a target to point the player at it. AttachArrow puts one on the
/// target (from the view ui/BouncyArrow), DetachArrow takes it off again.
/// </summary>
public class BouncyArrow : MonoBehaviour
{
    public enum ArrowDirection
    {
        Up,
        Down,
        Left,
        Right,
    }

    private const string ArrowPrefabPath = "ui/BouncyArrow";

    public ArrowDirection direction;
    public float distance = 1f;
    public float amplitude = 0.3f;
    public float speed = 6f;

    public static void AttachArrow(GameObject target, ArrowDirection direction)
    {
        DetachArrow(target);
        BouncyArrow arrow = Instantiate(Resources.Load<BouncyArrow>(ArrowPrefabPath), target.transform);
        arrow.direction = direction;
    }

    public static void DetachArrow(GameObject target)
    {
        if (target == null)
        {
            return;
        }
        foreach (BouncyArrow arrow in target.GetComponentsInChildren<BouncyArrow>(true))
        {
            Destroy(arrow.gameObject);
        }
    }

    void Update()
    {
        // Moves back and forth along the pointing line, never closer to the target than distance.
        float offset = distance + amplitude * Mathf.Abs(Mathf.Sin(Time.time * speed));
        transform.localPosition = -Pointing() * offset;
    }

    private Vector3 Pointing()
    {
        switch (direction)
        {
            case ArrowDirection.Up:
                return Vector3.up;
            case ArrowDirection.Left:
                return Vector3.left;
            case ArrowDirection.Right:
                return Vector3.right;
            default:
                return Vector3.down;
        }
    }
}
