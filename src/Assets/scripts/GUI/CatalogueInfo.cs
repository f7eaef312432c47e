/*
 * Defines five catalogue categories with fixed numeric values, serializable for Unity.
 */
using System;
using UnityEngine;

namespace Catalogue
{
    [Serializable]
    public enum Category
    {
        Bike = 0,
        Tricks = 1,
        Riders = 2,
        Powers = 3,
        CoinPacks = 4

    }
}
