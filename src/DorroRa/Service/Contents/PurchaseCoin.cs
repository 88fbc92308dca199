using DorroRa.Data;
using System;
using System.Collections.Generic;

namespace DorroRa.Service.Contents
{
    [Serializable]
    public struct PurchaseCoin
    {/// <summary>
     /// 제품 시퀀스 번호
     /// </summary>
        public Int32 ProductSeq;
        /// <summary>
        /// 제품   ID
        /// </summary>
        public String ProductId;
        /// <summary>
        /// 마켓 아이템 시퀀스
        /// </summary>
        public Int64 MarketItemSeq;
        /// <summary>
        /// 패키지로 구매 했는지
        /// </summary>
        public Boolean IsPackagePurchase;
        /// <summary>
        /// 구매한 제품들
        /// </summary>
        public List<ProductList> PurchasedProducts;
        /// <summary>
        /// Both checks are case-sensitive substring tests on ProductId and throw if it is null.
        /// </summary>
        public bool IsSpecialOfferProduct { get { return this.ProductId.Contains("offer"); } }
        public bool IsPackageProduct { get { return this.ProductId.Contains("pack"); } }
    }    

}
