/*
 * Animates a label by appending one, two or three dots to its starting text in turn.
 */
using UnityEngine;

public class EmployeeTipsAnimation : MonoBehaviour
{
    private float time = 0;
    public float interval = 0.05f;
    string[] strs = new string[] { ".", "..", "..."};
    int index = 0;
    UILabel label;
    string str;

    void Start()
    {
        label = GetComponent<UILabel>();
        str = label.text;
    }

    void Update()
    {
        time += Time.deltaTime;
        if (time>interval)
        {
            // Keeps the overshoot; the first tick shows two dots because index rises before use.
            time = time % interval;
            index++;
            index %= strs.Length;
            label.text = str + strs[index];
        }
    }
}
