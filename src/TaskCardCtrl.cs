using UnityEngine;

public class TaskCardCtrl : MonoBehaviour {
    private TextMesh text1;
    private TextMesh text2;
    private TextMesh text3;
    private TextMesh text4;

    public int lineLength;

	void Awake () {
        text1 = transform.FindChild("text1").GetComponent<TextMesh>();
        text2 = transform.FindChild("text2").GetComponent<TextMesh>();
        text3 = transform.FindChild("text3").GetComponent<TextMesh>();
        text4 = transform.FindChild("text4").GetComponent<TextMesh>();
	}

    public void SetData(TaskData t)
    {
        text1.text = t.name;
        text2.text = t.reward.desc;
        text3.text = LineWrap(t.desc, lineLength);
        text4.text = Strings.getStringByInt(t.curComplete) + " / " + Strings.getStringByInt(t.maxComplete);
    }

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
