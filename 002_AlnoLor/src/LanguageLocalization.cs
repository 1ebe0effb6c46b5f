using UnityEngine;

/// <summary>
/// Sits on a UILabel and shows the language table's text for its key; setting the key changes the
/// text at once.
/// </summary>
public class LanguageLocalization : MonoBehaviour
{
    [SerializeField]
    private string _key;

    public string key
    {
        get { return _key; }
        set
        {
            _key = value;
            Localize();
        }
    }

    void Start()
    {
        Localize();
    }

    private void Localize()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(_key))
        {
            label.text = LanguageConfManager.Instance.GetLanguageStrByKey(_key);
        }
    }
}
