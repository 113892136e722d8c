/*
 * Empty subclass that adds nothing, so all behaviour comes from BarCodeScannerBaseBehaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyAR
{
    public class BarCodeScannerBehaviour : BarCodeScannerBaseBehaviour
    {
    }
}
