using UnityEngine;

/// <summary>
/// Has no behaviour; Start and Update are empty.
/// </summary>
public class FootPrintImte : MonoBehaviour
{
    public FootPrintImte()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
