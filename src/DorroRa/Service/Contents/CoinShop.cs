/*
 * Coin shop listing shapes. CoinShop has no request fields, so it serializes as an empty object.
 * Its Result lists coin products, which are required, and package products, which are optional.
 * Each product carries its store product id and an IAPInfo.
 */
using WelraroLib;
using DorroRa;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct CoinShop
    {
        [System.Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public struct Result
        {
            [JsonProperty(PropertyName = "c", Required = Required.Always, Order = 1)] public List<CoinShopProduct> CoinProduct;
            /// <summary>
            /// Required.Default lets "u" be missing or null on read, which leaves PackageProduct
            /// null, so check it before use.
            /// </summary>
            [JsonProperty(PropertyName = "u", Required = Required.Default, Order = 2)] public List<CoinShopPackageProduct> PackageProduct;
        }
        public Result ResultData;
    }

    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct CoinShopProduct
    {
        [JsonProperty(PropertyName = "o", Required = Required.Always)] public string ProductId;      
        [JsonProperty(PropertyName = "c", Required = Required.Always)] public int OriginalCount;
        [JsonProperty(PropertyName = "s", Required = Required.Always)] public int Count;
        /// <summary>
        /// This is an sbyte, so only -128 to 127 fit, and a larger number in the JSON fails to
        /// read.
        /// </summary>
        [JsonProperty(PropertyName = "r", Required = Required.Always)] public sbyte BonusRate;
        [JsonProperty(PropertyName = "i", Required = Required.Always)] public IAPInfo iapInfo;
    }

    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct CoinShopPackageProduct
    {
        [JsonProperty(PropertyName = "o", Required = Required.Always)] public string ProductId;
        [JsonProperty(PropertyName = "s", Required = Required.Always)] public int ProductSeq;
        [JsonProperty(PropertyName = "t", Required = Required.Always)] public bool View;
        [JsonProperty(PropertyName = "u", Required = Required.Always)] public List<DorroRa.Data.Item> PackageItemList;
        [JsonProperty(PropertyName = "r", Required = Required.Always)] public IAPInfo iapInfo;
    }
}
