/*
 * Forces this object's Renderer onto the sorting layer and order held in layer and order, in play
 * mode and in the editor, writing them only when they differ.
 */
using UnityEngine;

[ExecuteInEditMode]
public class layerMode : MonoBehaviour
{

    public string layer;
    public int order = 0;
    public Renderer rend = null;

    // Use this for initialization
    void Start()
    {
        // With no Renderer at Start, rend stays null and Update does nothing.
        rend = GetComponent<Renderer>();
        if (rend != null)
        {
            if (rend.sortingLayerName != layer || rend.sortingOrder != order)
            {
                rend.sortingLayerName = layer;
                rend.sortingOrder = order;
            }
        }


    }

    // Update is called once per frame
    void Update()
    {
        if (rend != null)
        {
            if (rend.sortingLayerName != layer || rend.sortingOrder != order)
            {
                // Picks up a Renderer that has replaced the cached one.
                if (GetComponent<Renderer>() != rend)
                {
                    rend = GetComponent<Renderer>();
                }

                rend.sortingLayerName = layer;
                rend.sortingOrder = order;
            }           
        }

    }
}
