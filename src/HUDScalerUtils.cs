/*
 * Small public setters that move, scale or pad a UI element, each acting on the local transform or
 * on this object's LayoutGroup.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDScalerUtils : MonoBehaviour
{
    public void TranslateXLocal(float delta)
    {
        transform.localPosition += (Vector3.right * delta);
    }
    public void TranslateYLocal(float delta)
    {
        transform.localPosition += (Vector3.up * delta);
    }
    public void SetXLocal(float newValue)
    {
        // Building the vector from two components resets local z to 0.
        transform.localPosition = new Vector3(newValue,transform.localPosition.y);
    }
    public void SetYLocal(float newValue)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, newValue);
    }
    public void ScaleLocal(float delta)
    {
        transform.localScale*=(delta);
    }
    public void LayoutGroupPaddingTop(int newValue)
    {
        GetComponent<LayoutGroup>().padding.top = newValue;
    }
}
