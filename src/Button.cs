using System;
using UnityEngine;

/// <summary>
/// A pressable collider. A press on it (reported by MouseEvent) while it is not disabled and its
/// input layer is on top raises OnPushButton and sends MouseDown to the scripts on its object.
/// </summary>
public class Button : MonoBehaviour {

    public Action<Button> OnPushButton = (btn) => { };

    public bool isDisable;

    public int layer;

    void OnEnable() {
        MouseEvent.Instance.OnMouseDown2D += OnMouseDown2D;
    }

    void OnDisable() {
        if (MouseEvent.Instance_ != null) {
            MouseEvent.Instance_.OnMouseDown2D -= OnMouseDown2D;
        }
    }

    void OnMouseDown2D(Collider2D col) {
        if (col == null || col.gameObject != gameObject || isDisable || !mt.GetActiveLayer(layer)) {
            return;
        }

        mt.isMouseTry = true;
        OnPushButton(this);
        SendMessage("MouseDown", SendMessageOptions.DontRequireReceiver);
    }

    void Update() {
        if (Input.GetMouseButtonUp(0)) {
            mt.isMouseTry = false;
        }
    }
}
