/*
 * Fills a text component from TextData when it starts. With no common text chosen, _VariableName
 * is used as the key. TextData.Font replaces the font when it is set.
 */
namespace UnityGame.App.Presenter
{
  using UnityEngine;

  using UnityGame.Core;
  using UnityGame.Utility;

  public class TextSetter : MonoBehaviour
  {
    private enum CommonText
    {
      None, 

      CmnBack, 
    }

    [SerializeField]
    private CommonText _CommonText = CommonText.None;

    [SerializeField]
    private string _VariableName = string.Empty;

    private void Start()
    {
      var text = this.gameObject.GetText();
      switch (this._CommonText)
      {
        case CommonText.None:
          {
            text.text = TextData.Get(this._VariableName);
            break;
          }

        default:
          {
            // For example, CmnBack looks up the key "Text_CmnBack".
            text.text = TextData.Get("Text_" + this._CommonText.ToString());
            break;
          }
      }

      if (TextData.Font != null)
      {
        text.font = TextData.Font;
      }
    }
  }
}
