// Level 1, the shop and task parts under MiscUICtrl: shop, direct purchase, task pop-ups and task cards.
using UnityEngine;
using static Scenes;

public static class ShopScene
{
    public static void Build(Transform misc)
    {
    }
}
