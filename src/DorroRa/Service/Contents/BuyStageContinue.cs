/*
 * Request to buy a stage continue, naming the game by its 64-bit sequence and the goods bought.
 * The nested Result holds the continue goods list sent back. ResultData has no JsonProperty, so it
 * stays out of the request JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using WelraroLib;

    namespace DorroRa.Service.Contents
    {
        [System.Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public struct BuyStageContinue
        {
            [JsonProperty(PropertyName = "s", Required = Required.Always)] public Int64 GameSeq;
            [JsonProperty(PropertyName = "g", Required = Required.Always)] public Int32 GoodsId;

            [System.Serializable]
            [JsonObject(MemberSerialization.OptIn)]
            public struct Result
            {
                /// <summary>
                /// Order = 1 only fixes where "g" is written. The key must be present on read, and
                /// a null list throws when written.
                /// </summary>
                [JsonProperty(PropertyName = "g", Required = Required.Always, Order = 1)] public List<StageContinueGoods> Goods;

            }
            public Result ResultData;
        }
    }
