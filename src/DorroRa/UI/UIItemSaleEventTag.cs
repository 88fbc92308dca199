/*
 * Writes an original price and a sale price into two labels as plain integers; either label may be
 * left unassigned and is then skipped.
 */
using UnityEngine;

namespace DorroRa.UI
{
    public class UIItemSaleEventTag : MonoBehaviour
    {
        public UILabel Label_payment;
        public UILabel Label_salePayment;

        public void SetPayment(int pay, int salePay)
        {
            if (Label_payment != null)
            {
                Label_payment.text = pay.ToString();
            }
            if (Label_salePayment != null)
            {
                Label_salePayment.text = salePay.ToString();
            }
        }
    }
}
