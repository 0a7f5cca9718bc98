/*
 * Builds the store list once and reuses it. The first Init filters and orders the product list and
 * creates one element view per product; later calls only resubscribe the existing views. Close
 * clears every view's disposables, which the next Init restores. IsPurchasing is read and set by
 * the element views and the bundle panel so that buy taps are ignored while it is set.
 */
using MTD.Business;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class StorePanelView : BaseTogglePanelView
    {
        public LayoutGroup StoreElementGrid;
        public GameObject StoreElementPrefab;
        public GameObject StorePackageElementPrefab;

        public List<IStoreElementView> List = new List<IStoreElementView>();

        private bool _inited = false;

        public void Init()
        {
            if (!_inited)
            {
                // IsPurchasing is reset only on the first Init.
                IsPurchasing = false;
                _inited = true;
                // Bundle, Stone and SellerBundle products, and disabled products, are left out;
                // the rest appear in ascending Order.
                var storeproductList = UserService.StoreProductList
                    .Where(x => x.ProductType != "Bundle" && x.ProductType != "Stone" && x.ProductType != "SellerBundle" && !x.Disable)
                    .OrderBy(x => x.Order);
                List = storeproductList.Select(x => CreateElementView(x)).ToList();
            }
            else
            {
                foreach (var view in List)
                {
                    view.Resubscribe();
                }
            }
            // Scrolls the list back to the top each time the panel opens.
            var rectTransform = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, 0.0f);
            RefreshLanguage();
        }

        public IStoreElementView CreateElementView(StoreProduct storeProduct)
        {
            IStoreElementView storeElementView = null;
            GameObject go = null;
            // PackageBundle products use the package prefab; every other type uses the standard
            // element prefab.
            if (storeProduct.ProductType == "PackageBundle")
            {
                go = Instantiate(StorePackageElementPrefab);
                var storePackageElementView = go.GetComponent<StorePackageElementView>();
                storePackageElementView.Init(storeProduct);
                storeElementView = storePackageElementView;
            }
            else
            {
                go = Instantiate(StoreElementPrefab);
                var elementView = go.GetComponent<StoreElementView>();
                elementView.Init(storeProduct);
                storeElementView = elementView;
            }
            // Each element is parented to the grid after its Init and then given unit scale.
            go.transform.SetParent(StoreElementGrid.transform);
            go.transform.localScale = Vector3.one;
            return storeElementView;
        }

        public override void Close()
        {
            foreach (var view in List)
            {
                view.ClearDisposables();
            }
            base.Close();
        }

        public bool IsPurchasing { get; set; }
        public override void RefreshLanguage()
        {
            foreach (var view in List)
            {
                view.RefreshLanguage();
            }
            base.RefreshLanguage();
        }
    }
}
