/*
 * Sample menu that takes a product string and calls FB.Canvas.Pay for one unit with the
 * purchaseitem action, passing the result to HandleResult.
 */
using UnityEngine;

namespace Facebook.Unity.Example {
   internal class Pay : MenuBase {
     private string payProduct = string.Empty;

     public Pay() {}

     protected override void GetGui() {
      LabelAndTextField("Product: ", ref this.payProduct);
      if (this.Button("Call Pay")) { this.CallFBPay(); }
      GUILayout.Space(10);
     }

     private void CallFBPay() {
       FB.Canvas.Pay(
         this.payProduct,
         "purchaseitem",
         quantity: 1,
         callback: this.HandleResult);
    }
  }
}
