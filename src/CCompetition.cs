/*
 * Plain data holders for competition content: CStatistic keeps a ranch, horse and score result as
 * strings, CCompetition keeps one competition's settings plus its rewards, and CLeague keeps a
 * league's id, name and level. Setters that take numeric text parse it with int.TryParse, report
 * success as a bool and leave 0 in the field when parsing fails. Rewards are stored by index as
 * untyped objects. Every reward getter casts the stored entry back to CReward before returning one
 * of its values, so an index must be added with AddReward before it is read.
 */
#region using

using UnityEngine;
using System.Collections.Generic;

#endregion

/// <summary>
/// CStatistic holds every value as text, including the id and score; the int overloads of
/// SetRanchId and SetScore store the number's decimal string, so SetScore(42) makes GetScore return
/// "42".
/// </summary>
public class CStatistic
{
    #region private

    [SerializeField]
    private string _strRanchName;
    [SerializeField]
    private string _strRanchId;
    [SerializeField]
    private string _strHorseName;
    [SerializeField]
    private string _strScore;

    #endregion
    #region public

    public CStatistic()
    { }

    public string GetRanchName()
    {
        return _strRanchName;
    }
    /// <summary>
    /// The ref parameter is only read; the field keeps the same string reference the caller passed.
    /// </summary>
    public void SetRanchName(ref string a_rstrRanchName)
    {
        _strRanchName = a_rstrRanchName;
    }

    public string GetRanchId()
    {
        return _strRanchId;
    }
    public void SetRanchId(ref string a_rstrRanchId)
    {
        _strRanchId = a_rstrRanchId;
    }
    public void SetRanchId(int a_iId)
    {
        _strRanchId = a_iId.ToString();
    }

    public string GetHorseName()
    {
        return _strHorseName;
    }
    public void SetHorseName(ref string a_rstrHorseName)
    {
        _strHorseName = a_rstrHorseName; ;
    }


    public string GetScore()
    {
        return _strScore;
    }
    public void SetScore(ref string a_rstrScore)
    {
        _strScore = a_rstrScore;
    }
    public void SetScore(int a_iScore)
    {
        _strScore = a_iScore.ToString();
    }

    #endregion

}
public class CCompetition
{
    #region private

    [SerializeField]
    private int _iId;
    [SerializeField]
    private string _strName;
    [SerializeField]
    private string _strLeague;
    [SerializeField]
    private string _strType;
    [SerializeField]
    private int _iEnergyCost;
    [SerializeField]
    private int _iMoralCost;
    [SerializeField]
    private string _strRanchCost;
    [SerializeField]
    private string _strStart;
    [SerializeField]
    private int _iEnd;
    [SerializeField]
    private string _strRequirement;
    /// <summary>
    /// Keys are the reward indices given to AddReward; values are typed as object and must be
    /// CReward instances, because each reward getter casts them back.
    /// </summary>
    private Dictionary<int, System.Object> _Rewards = new Dictionary<int, System.Object>();

    #endregion
    #region public

    public CCompetition()
    {}
    /// <summary>
    /// Finalizer that empties the reward table when the object is collected.
    /// </summary>
    ~CCompetition()
    {
        _Rewards.Clear();
    }
    public int GetId()
    {
        return _iId;
    }
    /// <summary>
    /// int.TryParse sets _iId to 0 when the text is not an integer, so "12" gives 12 and true while
    /// "abc" gives 0 and false; the result tells the caller which happened.
    /// </summary>
    public bool SetId(ref string a_strId)
    {
        return (int.TryParse(a_strId, out _iId));
    }

    public string GetName()
    {
        return _strName;
    }
    public void SetName(ref string a_rstrName)
    {
        _strName = a_rstrName;
    }

    public string GetLeague()
    {
        return _strLeague;
    }
    public void SetLeague(ref string a_rstrLeague)
    {
        _strLeague = a_rstrLeague;
    }

    /// <summary>
    /// Returns the value stored by SetType.
    /// </summary>
    public string GetOType()
    {
        return _strType;
    }
    public void SetType(ref string a_rstrType)
    {
        _strType = a_rstrType;
    }

    public int GetEnergyCost()
    {
        return _iEnergyCost;
    }
    /// <summary>
    /// Same parsing rule as SetId: invalid text leaves 0 in the field and returns false.
    /// </summary>
    public bool SetEnergyCost(ref string a_rstrEnergyCost)
    {
        return (int.TryParse(a_rstrEnergyCost, out _iEnergyCost));
    }

    public int GetMoralCost()
    {
        return _iMoralCost;
    }
    public bool SetMoralCost(ref string a_rstrMoralCost)
    {
        return (int.TryParse(a_rstrMoralCost, out _iMoralCost));
    }

    public string GetRanchCost()
    {
        return _strRanchCost;
    }
    public void SetRanchCost(ref string a_rstrRanchCost)
    {
        _strRanchCost = a_rstrRanchCost;
    }

    public string GetStart()
    {
        return _strStart;
    }
    public void SetStart(ref string a_rstrStart)
    {
        _strStart = a_rstrStart;
    }

    public int GetEnd()
    {
        return _iEnd;
    }
    public void SetEnd(int a_iEnd)
    {
        _iEnd = a_iEnd;
    }

    public string GetRequirement()
    {
        return _strRequirement;
    }
    public void SetRequirement(ref string a_rstrRequirement)
    {
        _strRequirement = a_rstrRequirement;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if the index is already present, so each index can
    /// be added only once per competition.
    /// </summary>
    public void AddReward(int a_iIndex, ref CReward a_rReward)
    {
        _Rewards.Add(a_iIndex, a_rReward);
    }

    /// <summary>
    /// Reading an index that was never added throws KeyNotFoundException, and an entry that is not
    /// a CReward makes the cast throw InvalidCastException; the other reward getters below use the
    /// same lookup.
    /// </summary>
    public int GetRewardRange(int a_iRewardIndex)
    {
        CReward reward = (CReward)_Rewards[a_iRewardIndex];
        return reward.GetRange();
        
    }

    public int GetRewardRanchs(int a_iRewardIndex)
    {
        CReward reward = (CReward)_Rewards[a_iRewardIndex];
        return reward.GetRanchs();

    }

    public int GetRewardCredits(int a_iRewardIndex)
    {
        CReward reward = (CReward)_Rewards[a_iRewardIndex];
        return reward.GetCredits();
    }

    public string GetRewardType(int a_iRewardIndex)
    {
        CReward reward = (CReward)_Rewards[a_iRewardIndex];
        return reward.GetOType();
    }

    public int GetRewardId(int a_iRewardIndex)
    {
        CReward reward = (CReward)_Rewards[a_iRewardIndex];
        return reward.GetId();
    }

    public string GetRewardName(int a_iRewardIndex)
    {
        CReward reward = (CReward)_Rewards[a_iRewardIndex];
        return reward.GetName();
    }

    public Texture2D GetRewardImage(int a_iRewardIndex)
    {
        CReward reward = (CReward)_Rewards[a_iRewardIndex];
        return reward.GetImage();
    }



    #endregion

}
/// <summary>
/// CLeague parses its id and level from text with the same int.TryParse rule as CCompetition, so a
/// bad value becomes 0 and the setter returns false.
/// </summary>
public class CLeague
{
    #region private

    private int _iId;
    private string _strName;
    private int _iLevel;

    #endregion
    #region public

    //! Default constructor
    public CLeague()
    { }

    //! Id
    public int GetId()
    {
        return _iId;
    }
    public bool SetId(ref string a_rstrId)
    {
        return int.TryParse(a_rstrId, out _iId);
    }

    //! in game customized name
    public string GetName()
    {
        return _strName;
    }
    public void SetName(ref string a_strName)
    {
        _strName = a_strName;
    }

    //! level
    public int GetLevel()
    {
        return _iLevel;
    }
    public bool SetLevel(ref string a_strLevel)
    {
        return int.TryParse(a_strLevel, out _iLevel);
    }

    #endregion
}
