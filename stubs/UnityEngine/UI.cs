// Stand-in for Unity's UI: a text label.
namespace UnityEngine.UI;

public class Text : Component {
    public string text;
}
