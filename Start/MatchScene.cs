// Level 1, the match: MatchController and the children of the bracket (MatchInfoDlg), win and lose dialogs under MiscUICtrl.
using UnityEngine;
using static Scenes;

public static class MatchScene
{
    /// <summary>
    /// MatchInfoDlg, ModalDlg, MatchWinDlg and MatchLoseDlg must already exist under misc with
    /// their logic components. MatchController is created with no parent and given the bracket
    /// dialog and the exit dialog by field name.
    /// </summary>
    public static void Build(Transform misc)
    {
        Transform info = misc.Find("MatchInfoDlg");
        MatchController mc = Obj("MatchController", null, typeof(MatchController)).GetComponent<MatchController>();
        Set(mc, "_matchInfoDlg", info.gameObject);
        Set(mc, "_exitModalDlg", misc.Find("ModalDlg").gameObject);

        // seven pairs: four quarter-finals, two semi-finals, the final
        GameObject[] pairs = new GameObject[7];
        // Pairs 0 to 3 form the first column, 4 and 5 the second and 6 the third, 300 apart on x
        // starting at -450.
        for (int i = 0; i < 7; i++)
        {
            Transform p = (pairs[i] = Obj("pair" + i, info)).transform;
            // The first column runs down from y 240 in steps of 130: 240, 110, -20, -150. Pair 4
            // sits at 175, midway between 240 and 110; pair 5 at -85, midway between -20 and -150;
            // pair 6 at 45, midway between 175 and -85.
            p.localPosition = new Vector3(-450 + 300 * (i < 4 ? 0 : i < 6 ? 1 : 2), 240 - (i < 4 ? 130 * i : i < 6 ? 260 * (i - 4) + 65 : 195), 0);
            Obj("infoText", Obj("info", p).transform, typeof(UILabel));
            foreach (string side in new[] { "left", "right" })
            {
                // Each side gets a player object with a background, a head texture and a victor
                // sprite. Its name label goes under a separate <side>Name object beside the
                // player, not inside it.
                Transform player = Obj(side + "Player", p).transform;
                Obj("headerBK", player, typeof(UISprite));
                Obj("headerIcon", player, typeof(UITexture));
                Obj("victorIcon", player, typeof(UISprite)).GetComponent<UISprite>().spriteName = "victor";
                Obj("nameText", Obj(side + "Name", p).transform, typeof(UILabel));
            }
        }
        MatchInfoDlgLogic logic = info.GetComponent<MatchInfoDlgLogic>();
        // The array is passed in index order, so the logic's item 0 is the top first-column pair
        // and item 6 is the third column.
        Set(logic, "_pairItems", pairs);
        Set(logic, "_name", Obj("name", info, typeof(UILabel)));
        Set(logic, "_tipInfo", Obj("tipInfo", info, typeof(UILabel)));
        Set(logic, "_trophyInfo", Obj("trophyInfo", info, typeof(UILabel)));
        Set(logic, "_awardCup", Obj("awardCup", info, typeof(UISprite)));
        // The back button sits at y 0 and is stored; the matchInfo button at y 100 is not stored.
        Set(logic, "_backButton", Button("button_back", info, 0));
        Button("matchInfo", info, 100);

        Transform win = misc.Find("MatchWinDlg");
        MatchWinDlgLogic winLogic = win.GetComponent<MatchWinDlgLogic>();
        Set(winLogic, "_awardInfo", Obj("awardInfo", win, typeof(UILabel)));
        Set(winLogic, "_tipInfo", Obj("tipInfo", win, typeof(UILabel)));
        GameObject particle = Obj("awardParticle", win, typeof(UISprite));
        particle.GetComponent<UISprite>().spriteName = "award_particle";
        // The particle starts hidden before the logic receives it.
        particle.SetActive(false);
        Set(winLogic, "_awardParticle", particle);
        Set(winLogic, "_cupAward", Obj("cupAward", win, typeof(UISprite)));
        Button("btnYes", win, -200);

        Transform lose = misc.Find("MatchLoseDlg");
        Set(lose.GetComponent<MatchLoseDlgLogic>(), "_awardInfo", Obj("awardInfo", lose, typeof(UILabel)));
        Set(lose.GetComponent<MatchLoseDlgLogic>(), "_tipInfo", Obj("tipInfo", lose, typeof(UILabel)));
        // The win and lose dialogs each get a btnYes at y -200 that is not stored on their logic.
        Button("btnYes", lose, -200);
    }

    /// <summary>
    /// Button places the button at x 0 and the given y and uses its name as the sprite name.
    /// </summary>
    static GameObject Button(string name, Transform parent, float y)
    {
        GameObject b = Obj(name, parent, typeof(UISprite), typeof(BoxCollider), typeof(UIButton), typeof(ButtonClickNotify));
        b.GetComponent<UISprite>().spriteName = name;
        b.transform.localPosition = new Vector3(0, y, 0);
        return b;
    }
}
