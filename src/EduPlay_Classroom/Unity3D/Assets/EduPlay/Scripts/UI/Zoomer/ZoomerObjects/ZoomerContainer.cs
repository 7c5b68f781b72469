/*
 * Binds the generic Container to TransformInZoomer for the zoomer's content.
 */
using Preschool.Zoomer;
using UnityEngine;

public class ZoomerContainer : Container<TransformInZoomer>
{

}
