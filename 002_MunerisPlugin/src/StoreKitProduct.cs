/*
 * A plain class, not a component, that declares no members at all.
 */
using UnityEngine;

public class StoreKitProduct
{
        
}
