/*
 * Defines the state records passed for unit synchronisation. The base carries the SyncDataType;
 * BornSync adds the data needed to create a unit, and CreateRoleSyncState adds role details.
 * OnCharacterLoad is an empty virtual hook that subclasses can override to act on the loaded
 * object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ComponentEngine;
using Object = UnityEngine.Object;

public class SyncState
{
    public enum SyncDataType
    {
        Born       = 0,  //出生
        Attack     = 1,  //攻击
        SkillMove  = 2,  //技能移动
        Die        = 3,  //死亡
    }

    public SyncDataType type;
    public bool isload;

    public SyncState()
    {
        isload = false;
    }

    /// <summary>
    /// isload is not set here, so it keeps its default false, the same as the parameterless
    /// constructor.
    /// </summary>
    public SyncState(SyncState.SyncDataType syncType)
    {
        type = syncType;
    }
}

public class CreateRoleSyncState:BornSync
{
    // 角色ID
    public int iRoleID;
    // 职业
    public int iProfession; 
    // 角色的昵称   
    public string strNickName;
    // 职业名称
    public string strProfessionName; 

    public string baseModelName;
    public Vector3 position;
    public Vector3 scale;
    public Vector3 dir;
    public List<string> strAnimationModel;
    public Dictionary<string, CharacterElement> extraElements = new Dictionary<string, CharacterElement>();
}

//出生状态的同步状态
public class BornSync : SyncState
{
    public long id;
    public int iRealId;
    public string strName;
    public string strModelName;
    public EUnitType bigType;
    //RmxyGUI 统一用接口通过走 BornSync， bigType 改成int smallType 否则每条回合数据都会走加载函数
    public int smallType;
    public Dictionary<string, CharacterElement> elements;
    public List<string> strAnimations;
    public Vector3 bornDir;
    public Vector3 bornPos;
    public bool isEulerAngles;
    public string strSkinTex = null;
    public Color skinColor = Color.white;

    public virtual void OnCharacterLoad(GameObject character)
    {

    }
}
