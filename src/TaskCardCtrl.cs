/*
 * Fills one task card's four child text meshes from a TaskData and wraps the description into
 * lines of at most lineLength characters. The text meshes are looked up in Awake, so SetData must
 * come after it.
 */
using UnityEngine;

public class TaskCardCtrl : MonoBehaviour {
    private TextMesh nameText;
    private TextMesh rewardText;
    private TextMesh descText;
    private TextMesh progressText;

    public int lineLength;

	void Awake () {
        nameText = transform.FindChild("text1").GetComponent<TextMesh>();
        rewardText = transform.FindChild("text2").GetComponent<TextMesh>();
        descText = transform.FindChild("text3").GetComponent<TextMesh>();
        progressText = transform.FindChild("text4").GetComponent<TextMesh>();
	}

    public void SetData(TaskData t)
    {
        nameText.text = t.name;
        rewardText.text = t.reward.desc;
        descText.text = LineWrap(t.desc, lineLength);
        progressText.text = Strings.getStringByInt(t.curComplete) + " / " + Strings.getStringByInt(t.maxComplete);
    }

    /// <summary>
    /// Cuts the string into chunks of lineLenMax characters, each followed by a newline; a
    /// 10-character string with lineLenMax 4 becomes lines of 4, 4 and 2. An empty string still
    /// yields a single newline because the loop body runs once. lineLenMax must be positive for pos
    /// to advance.
    /// </summary>
    private string LineWrap(string orig, int lineLenMax)
    {
        string wrapedStr = string.Empty;
        int pos = 0;
        do {
            int len = (orig.Length - pos) > lineLenMax ? lineLenMax : (orig.Length - pos);
            wrapedStr += orig.Substring(pos, len) + "\n";
            pos += len;
        } while (pos < orig.Length);
        return wrapedStr;
    }
}
