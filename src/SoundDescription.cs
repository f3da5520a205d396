/*
 * Describes one sound file: its name, extension and paths, plus category, type, group and playback
 * settings such as default volume, forced duration and step delay. The constructor derives the
 * stored path and the asset database path from a full path. Equals and Clone both rely on those
 * derived forms.
 */
using UnityEngine;

[System.Serializable]
public class SoundDescription
{
	protected static string resPath = "Assets/Resources/";

	public bool _selected;
	//file infos
	public string name;
	[HideInInspector]
	public string ext;
	[HideInInspector]
	public string relpath;
	[HideInInspector]
	public string path;

	//serialized
	[SerializeField]
	public string category;
	[SerializeField]
	public string type;
	public bool binaural;
	public SoundGroup group;
	[Range(0, 1)]
	[SerializeField]
	public float defaultVolume = 1;
    public bool canBeStopped;
	public ExternFloat m_defaultVolume;
    public string assetDBpath;
    [SerializeField]
	public float forcedDuration;
	public ExternFloat m_forcedDuration;
    [SerializeField]
    public float stepDelay;
    public ExternFloat m_stepDelay;

	public SoundDescription(string name, string relpath, string path, string ext, float defaultVolume = 1, float forcedDuration = 0, float stepDelay = 0)
	{
		this.name = name;
		this.relpath = relpath;
		// The path must begin with resPath plus relpath, which is cut off;
		// Assets/Resources/sfx/step.wav with relpath sfx/ keeps step.wav, and a shorter path
		// throws.
		this.path = path.Substring((resPath + relpath).Length);
		this.ext = ext;
		this.defaultVolume = defaultVolume;
		this.forcedDuration = forcedDuration;
        this.stepDelay = stepDelay;
        assetDBpath = this.path;
        // The extension length is cut from the end, so ext .wav turns step.wav into step.
        assetDBpath = assetDBpath.Substring(0, assetDBpath.Length - this.ext.Length);
    }

    public override bool Equals(object obj)
    {
        // Only descriptions can be compared: another type throws on the cast, and null throws on
        // the field read.
        return this.name == ((SoundDescription)obj).name && this.path == ((SoundDescription)obj).path;
    }

    public override int GetHashCode()
    {
        // Built from the same name and path as Equals, so equal descriptions hash alike.
        return (this.name + this.path).GetHashCode();
    }

    public override string ToString()
    {
        return base.ToString();
    }

    public static SoundDescription Clone(SoundDescription from)
    {
        // The constructor strips resPath+relpath, so that prefix is put back on from.path.
        SoundDescription s = new SoundDescription(from.name, from.relpath, resPath + from.relpath + from.path, from.ext, 1, 0, 0);
        s.category = from.category;
        s.type = from.type;
        s.binaural = from.binaural;
        s.canBeStopped = from.canBeStopped;
        s.group = from.group;
        // These replace the 1, 0 and 0 passed to the constructor.
        s.defaultVolume = from.defaultVolume;
        s.forcedDuration = from.forcedDuration;
        s.stepDelay = from.stepDelay;
        s.m_defaultVolume = from.m_defaultVolume;
        s.m_forcedDuration = from.m_forcedDuration;
        s.m_stepDelay = from.m_stepDelay;
        // assetDBpath is taken from the source rather than derived again, so any change made to it
        // there carries over.
        s.assetDBpath = from.assetDBpath;
        return s;
    }
}
