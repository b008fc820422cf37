/*
 * Pairs text with an icon name; SetImage hands that name, the "IconAtlas" string and a tint, white
 * by default, to TextureManager.SetSpriteImage.
 */
using UnityEngine;
using UnityEngine.UI;

using MiniJSON;

// Resultを見るときに、アイテムセット一つの情報として使用する
public class TextIconDataSet
{
    public string image;
    public string text;

    public void SetImage(Image Target)
    {
        SetImage(Target, Color.white);
    }

    public void SetImage(Image Target, Color ThisColor)
    {
        TextureManager.SetSpriteImage(Target, "IconAtlas", image, ThisColor, null);
    }
}
