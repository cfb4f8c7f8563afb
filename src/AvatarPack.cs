/*
 * Holds five string fields describing an avatar. Setup fills four of them from keys of a JSON
 * object and leaves PhotoFrame as it was; GetCopy returns a separate pack carrying all five.
 */
using System;

[Serializable]
public class AvatarPack
{
    public string Hair;
    public string Eye;
    public string ID;
    public string Skin;
    public string PhotoFrame;

    public void Setup(JSON json)
    {
        this.Hair       = json.ToString("hair");
        this.Eye        = json.ToString("eye");
        this.ID         = json.ToString("id");
        this.Skin       = json.ToString("skin");
    }

    public AvatarPack GetCopy()
    {
        return new AvatarPack
        {
            Hair = Hair,
            Eye = Eye,
            ID = ID,
            Skin = Skin,
            PhotoFrame = PhotoFrame
        };
    }
}
