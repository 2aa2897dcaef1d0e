/*
 * Loads the finish marker like any other piece, then looks up a text entry by key. It loads the
 * Texture at the resource path that entry gives and puts it on the mesh's material, so the text
 * entry decides the marker's texture.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;

public class MapElementTerminal : MapElement
{
    public override MapElementType type { get { return MapElementType.Terminal; } }

    public override string resPathPrefix
    {
        get
        {
            return "Entities/MapElement/Terminal/";
        }
    }

    #region implement methods
    public override void Serialize(JsonData jsonData)
    {
        base.Serialize(jsonData);

        string texturePath = GameManager.GetText("@110001");
        Texture targetTexture = Resources.Load<Texture>(texturePath);

        GetComponent<MeshRenderer>().material.mainTexture = targetTexture;
    }

    #endregion
}
