/*
 * Runs the trait choice window. It registers with UIManager under "map_trait_store", builds three
 * slot views from a prefab, and scales the content in when opened. On show, the visibility matrix
 * carries definitions for both the inventory and the heroes bar, and no hide list is set.
 * OpenWindow and CloseWindow notify UIManager unless told to act on this window alone. Closing
 * runs the stored completion callback.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.AdventureMetagame;
using UnityEngine;

namespace Elrizo.Legends.View.Map.Screens.Store
{
    public class UITraitPanel : MonoBehaviour, IUIWindow
    {
        public UITraitItem itemPrefab;
        public Transform itemsNode;
        
        /// <summary>
        /// Three slot views created by Initialize. This is null until Initialize runs.
        /// </summary>
        private List<UITraitItem> items;

        public Transform content;
        
        private Action onCompleteAction;

        private void Awake()
        {         
            UIManager uiManager = UIManager.Instance;
            
            UIManager.WindowsVisibilityMatrix matrix = new UIManager.WindowsVisibilityMatrix();
            matrix.onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
            {
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_inventory", new UIManager.WindowsVisibilityMatrixDef(false, false)),
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new UIManager.WindowsVisibilityMatrixDef(false, false))
            };
            
            uiManager.RegisterWindow("map_trait_store", this, visibilityMatrix:matrix);
        }

        private void Start()
        {
            itemPrefab.gameObject.SetActive(false);
        }

        public void Initialize()
        {
            items = new List<UITraitItem>();
            
            // Three slots; SetSiblingIndex(i) keeps slot i at position i under itemsNode. Each
            // clone is activated because Instantiate copies the prefab's inactive state.
            for (var i = 0; i < 3; i++)
            {
                var item = Instantiate(itemPrefab, itemsNode);
                item.gameObject.SetActive(true);
                item.SetItem(null);
                items.Add(item);
                item.transform.SetSiblingIndex(i);
            }
        }
        
        private void ShowTraitPanel()
        {            
            // Pop-in: the content starts at 80% scale and eases to full size over 0.3s.
            content.localScale = new Vector3(0.8f,0.8f,1f);
            content.gameObject.SetActive(true);
            
            content.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        }
        
        /// <summary>
        /// Hides the content and runs the completion callback on every close.
        /// </summary>
        private void HideTraitPanel()
        {            
            content.gameObject.SetActive(false);
            
            onCompleteAction?.Invoke();
        }

        public void ChooseTrait(UITraitItem uITraitItem)
        {
        }


        public void OpenWindow(bool justOpenThisWindow = false)
        {
            // Skipping UIManager leaves other windows' visibility untouched.
            if (!justOpenThisWindow)
            {
                UIManager.Instance.OnShowWindow(this);
            }
            ShowTraitPanel();
        }

        public void CloseWindow(bool justCloseThisWindow = false)
        {
            if (!justCloseThisWindow)
            {
                UIManager.Instance.OnHideWindow(this);
            }
            HideTraitPanel();
        }

        public bool IsWindowOpen()
        {
            // Open state is the content object's own active flag.
            return content.gameObject.activeSelf;
        }

        private bool _isInteractable;

        public bool IsInteractable
        {
            get => _isInteractable;
            set
            {
                // Expects a CanvasGroup on this GameObject. The flag toggles raycast blocking and
                // interactability together.
                var cg = GetComponent<CanvasGroup>();
                cg.blocksRaycasts = value;
                cg.interactable = value;
                _isInteractable = value;
            }
        }

        public GameObject firstSelected;
        public GameObject FirstSelected
        {
            get => firstSelected;
            set => firstSelected = value;
        }
    }
}
