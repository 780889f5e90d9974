/*
 * Fills an item detail panel. Name, image and description are set directly, while value, tier,
 * type and nicknames are joined into one text with a labelled line for each non-empty field.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemInfoController : MonoBehaviour
{
    [SerializeField]
    private RawImage m_ItemImage;

    [SerializeField]
    private Text m_ItemNameText;

    [SerializeField]
    private Text m_ItemValueTypeNicknameText;

    [SerializeField]
    private Text m_ItemDescription;

    public void SetItemInfo(string name, Texture image, string value, string tier, string type, string nicknames, string description)
    {
        this.m_ItemNameText.text = name;
        this.m_ItemImage.texture = image;

        string info = string.Empty;

        if (!string.IsNullOrEmpty(value))
        {
            info += "Value: " + value + "\n";
        }

        if (!string.IsNullOrEmpty(tier))
        {
            info += "Tier: " + tier + "\n";
        }

        if (!string.IsNullOrEmpty(type))
        {
            info += "Type: " + type + "\n";
        }

        if (!string.IsNullOrEmpty(nicknames))
        {
            // Nicknames gets no trailing newline because it is the last line. Example: value "5",
            // an empty tier and type "Sword" give the lines "Value: 5" and "Type: Sword", each
            // ending in a newline.
            info += "Nicknames: " + nicknames;
        }

        this.m_ItemValueTypeNicknameText.text = info;

        this.m_ItemDescription.text = description;
    }
}
