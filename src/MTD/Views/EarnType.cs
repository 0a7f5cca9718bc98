using UnityEngine;

using ModestTree;
using Zenject;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using MTD.Business;
using MTD.Controllers;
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
