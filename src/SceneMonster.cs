using UnityEngine;

/// <summary>
/// 特殊怪物
/// </summary>
public class SceneMonster
{
    //对应的副本id
    public int iMonster;
    //副本名称
    public string strName;
    //出场的怪物id
    public int iTemplateId;
    //所在区域
    public int iPartition;
    //序列号
    public int iSerialNumber;
    //出生点
    public Vector3 bornPos;
    //出生时朝向
    public Vector3 dir;
    public string strEvent;
    //Ai脚本
    public string strAiScript;
    //巡逻说明
    public string strPatrol;
    /// <summary>
    /// Refresh count and interval as read from spawn data; units are not defined here.
    /// </summary>
    public int iRefreshTime;
    //刷新
    public float iRefreshInter;

    public bool isPartitionBoss;
}
