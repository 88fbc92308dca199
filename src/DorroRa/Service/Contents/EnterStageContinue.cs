/*
 * Request to open the continue offer for a running game, giving its sequence, the reason and an
 * optional continue count. The nested Result tells whether the continue is free and lists the
 * goods id, payments and goods.
 */
using WelraroLib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using DorroRa;

    namespace DorroRa.Service.Contents
    {
        [System.Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public struct EnterStageContinue
        {
            [JsonProperty(PropertyName = "s", Required = Required.Always)] public Int64 GameSeq;
            [JsonProperty(PropertyName = "c", Required = Required.Always)] public StageContinueReason ContinueReason;
            /// <summary>
            /// DefaultValueHandling.Ignore drops "k" from the written JSON when ContinueCount is 0,
            /// so only "s" and "c" are sent.
            /// </summary>
            [JsonProperty(PropertyName = "k", Required = Required.AllowNull, DefaultValueHandling = DefaultValueHandling.Ignore)] public int ContinueCount;

            [System.Serializable]
            [JsonObject(MemberSerialization.OptIn)]
            public struct Result
            {
                [JsonProperty(PropertyName = "n", Required = Required.Always, Order = 1)] public bool IsFreeContinue;
                /// <summary>
                /// In the same way, "i" is left out of the written JSON when GoodsId is 0.
                /// </summary>
                [JsonProperty(PropertyName = "i", Required = Required.AllowNull, DefaultValueHandling = DefaultValueHandling.Ignore, Order = 2)] public Int32 GoodsId;
                [JsonProperty(PropertyName = "p", Required = Required.Always, Order = 3)] public List<DorroRa.Data.GoodsPayment> Payments;
                [JsonProperty(PropertyName = "x", Required = Required.Always, Order = 4)] public List<StageContinueGoods> Goods;
            }
            public Result ResultData;
        }
    }
