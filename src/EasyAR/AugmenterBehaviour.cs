/*
 * Empty subclass that adds nothing, so all behaviour comes from AugmenterBaseBehaviour.
 */
using UnityEngine;

namespace EasyAR
{
    public class AugmenterBehaviour : AugmenterBaseBehaviour
    {

    }
}
