/*
 * Drives the loading panel: a circle spinning at omega degrees per second, an optional prompt
 * label, a randomly chosen texture, and a fade-out that stops the spin.
 */
using UnityEngine;

public class LoadingPanelLogic : MonoBehaviour {

    public float omega;

    private bool rot;
    private Transform circle;

    [SerializeField]
    GameObject _nmSprite;
    private UILabel prompt;

    void Awake()
    {
        circle = transform.FindChild("Circle");
        prompt = transform.FindChild("Label").GetComponent<UILabel>();
        rot = true;

        string[] s = { "mm","nn"};
        string texName = "Model/Texture/Diffuse/";
        // Random.Range with integer bounds excludes the upper one, so this picks index 0 or 1.
        texName += s[Random.Range(0, 2)];
        Debug.Log("texture name :" + texName);

        UITexture u = _nmSprite.GetComponent<UITexture>();
        if (u)
        {
            u.mainTexture = Resources.Load(texName) as Texture2D;
        }
    }

    void Update()
    {
        if (rot)
        {
            circle.Rotate(new Vector3(0, 0, omega) * Time.deltaTime);
        }
    }

    public void OnAlphaChangeFinished()
    {
        Debug.Log("alpha change finished");
        rot = true;
    }

    public void SetRotEnable(bool b)
    {
        rot = b;
    }

    public void Dismiss()
    {
        TweenAlpha a = GetComponent<TweenAlpha>();
        SetRotEnable(false);
        a.from = 1;
        a.to = 0;
        // The tween is not rewound first, so the fade continues from the tween's current position.
        a.PlayForward();
    }

    public void SetPrompt(string s)
    {
        // The prompt object is activated even for an empty string.
        prompt.gameObject.SetActive(true);

        prompt.text = s;
    }
}
