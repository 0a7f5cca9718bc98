using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using MTD.Business;
using MTD.Services;

#if PURCHASESDK
// stores
using Stores;
using UnityEngine.Purchasing;
#endif

namespace MTD.Views
{
    public enum EarnType
    {
        IAP,
        Bonusman,
        Salesman
    }
}
