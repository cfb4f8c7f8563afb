/*
 * Shows a count such as "12/50" in the attached Text for the characters in Target against a
 * character limit, and refreshes it on every value change of the field. Start subscribes to
 * changes and shows the starting count from the field's text component, and OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class InputFieldCharacterNum : MonoBehaviour
{
    public InputField Target;

    private Text _text;
    private int _setCharacterLimit = -1;

    public void SetCharacterLimit(int characterLimit)
    {
        _setCharacterLimit = characterLimit;
    }

    private void Awake()
    {
        _text = GetComponent<Text>();
    }

    private void Start()
    {
        Target.onValueChanged.AddListener(DisplayUpdate);
        DisplayUpdate(Target.textComponent.text);
    }

    private void OnDestroy()
    {
        if (Target != null)
        {
            Target.onValueChanged.RemoveListener(DisplayUpdate);
        }
    }

    private void DisplayUpdate(string s)
    {
        // A limit given through SetCharacterLimit wins when it is positive; otherwise the field's
        // own limit is used, and a result of zero or less clears the counter.
        int characterLimit = _setCharacterLimit > 0 ? _setCharacterLimit : Target.characterLimit;

        if (characterLimit > 0)
        {
            _text.text = s.Length + "/" + characterLimit;
        }
        else
        {
            _text.text = string.Empty;
        }
    }
}
