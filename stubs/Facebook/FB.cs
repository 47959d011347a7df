// Stand-in for the Facebook SDK: the canvas payment call (a billing service, so every payment is
// answered unpaid: cancelled) and MenuBase, the base class of the SDK's example menus, whose GUI
// runs each GUI pass with GUILayout.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface IPayResult : IResult { }

    class PayResult : IPayResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        public static class Canvas
        {
            /// <summary>
            /// Unlike the SDK, which opens the payment dialog and answers when it closes, this stub
            /// answers at once, inside the call, and ignores quantityMin, quantityMax, requestId,
            /// pricepointId and testCurrency.
            /// </summary>
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null,
                int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null,
                FacebookDelegate<IPayResult> callback = null)
            {
                Debug.Log("FB.Canvas.Pay " + action + " " + quantity + " x " + product + ": not paid");
                callback?.Invoke(new PayResult
                {
                    Cancelled = true,
                    RawResult = "{\"product\":\"" + product + "\",\"quantity\":" + quantity + ",\"status\":\"cancelled\"}"
                });
            }
        }
    }
}

namespace Facebook.Unity.Example
{
    public abstract class MenuBase : MonoBehaviour
    {
        public string LastResponse { get; protected set; } = string.Empty;
        public string Status { get; protected set; } = "Ready";

        protected abstract void GetGui();

        void OnGUI() => GetGui();

        protected void LabelAndTextField(string label, ref string text)
        {
            GUILayout.Label(label);
            text = GUILayout.TextField(text);
        }

        protected bool Button(string label) => GUILayout.Button(label);

        protected void HandleResult(IResult result)
        {
            if (result == null) { LastResponse = "Null Response"; return; }
            if (!string.IsNullOrEmpty(result.Error)) Status = "Error - Check log for details";
            else if (result.Cancelled) Status = "Cancelled - Check log for details";
            else Status = "Success - Check log for details";
            LastResponse = result.RawResult;
            Debug.Log(Status + ": " + LastResponse);
        }
    }
}
