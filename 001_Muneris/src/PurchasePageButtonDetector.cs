/*
 * Declares an empty GUI3D subclass that adds no members of its own.
 */
using UnityEngine;

public class PurchasePageButtonDetector : GUI3D 
{

} 
