/*
 * Empty subclass of TransformInContainer that ZoomerContainer uses as its item type.
 */
using UnityEngine;

public class TransformInZoomer : TransformInContainer
{

}
