// Stand-in for TextMeshPro (TMPro): text and colour values, nothing is drawn.
namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        public virtual string text { get; set; }

        public float alpha
        {
            get => color.a;
            set
            {
                var c = color;
                c.a = value;
                color = c;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
