/*
 * Pairs a mission type with a mission count for serialization; both live in private SerializeField
 * fields, and the public properties read and write them directly with no checks.
 */
using DorroRa.Data;
using System;
using UnityEngine;

namespace DorroRa.Service.Contents
{
    [Serializable]
    public struct FailMissionInfo
    {/// <summary>
     /// 임무 타입
     /// </summary>
        [SerializeField]
        private MissionType missionType;
        public MissionType MissionType { get => missionType; set => missionType = value; }
        /// <summary>
        /// 임무 수
        /// </summary>
        [SerializeField]
        private Int32 missionCount;

        public Int32 MissionCount { get => missionCount; set => missionCount = value; }    
    }
}
