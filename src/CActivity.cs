/*
 * Holds one activity's id, type, intensity, tempo, energy and a numeric attribute behind paired
 * getters and setters. The string setters store the caller's string, while the id and the
 * attribute can also be set from text through int.TryParse.
 */
using UnityEngine;

public class CActivity
{
	[SerializeField] private int		_iId						= 0;
	[SerializeField] private string		_strType;
	[SerializeField] private string		_strIntensity;
	[SerializeField] private string		_strTempo;
	[SerializeField] private string		_strEnergy;
	[SerializeField] private int		_iParticularAttribute		= 0;

	public CActivity()
	{
	}

	// GET
	public int GetId()
	{
		return _iId;
	}

	// SET
	public bool SetId(ref string a_strId)
	{
		// On a failed parse, TryParse writes 0 into _iId and returns false, so a string such as
		// "12a" resets the id to 0 instead of keeping the old value.
		return int.TryParse(a_strId, out _iId);
	}

	// GET
	public string GetOType()
	{
		return _strType;
	}

	// SET
	public void SetType(ref string a_rstrType)
	{
		_strType		= a_rstrType;
	}

	// GET
	public string GetIntensity()
	{
		return _strIntensity;
	}

	// SET
	public void SetIntensity(ref string a_rstrIntensity)
	{
		_strIntensity = a_rstrIntensity;
	}

	// GET
	public string GetTempo()
	{
		return _strTempo;
	}

	// SET
	public void SetTempo(ref string a_rstrTempo)
	{
		_strTempo		= a_rstrTempo;
	}

	// GET
	public string GetEnergy()
	{
		return _strEnergy;
	}

	// SET
	public void SetEnergy(ref string a_rstrEnergy)
	{
		_strEnergy		= a_rstrEnergy;
	}

	// GET
	public int GetParticularAttribute()
	{
		return _iParticularAttribute;
	}

	// SET
	public void SetParticularAttribute(int a_iParticularAttribute)
	{
		_iParticularAttribute = a_iParticularAttribute;
	}

	// SET
	public bool SetParticularAttribute(ref string a_strParticularAttribute)
	{
		// The same happens here: unparsable text sets the attribute to 0 and returns false.
		return int.TryParse(a_strParticularAttribute, out _iParticularAttribute);
	}
}
