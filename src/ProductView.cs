/*
 * Holds one Unity IAP Product in a private field and has no other members.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class ProductView
{
    private Product IAPProduct;
}
