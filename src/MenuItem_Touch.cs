/*
 * Runs one settings menu entry of type List, Toggle or Slider, bound to the setting named by
 * PlayerPrefsSource. Start reads the current value, with special cases for screen resolution, full
 * screen and vSync, and keeps the label's original text as baseText. List and Slider entries
 * listen for horizontal input steps through Change, which acts only while the entry is selected.
 * For lists, Change only moves index, the browsed choice; Accept applies it and copies it to
 * activeIndex. Sliders save on every step, and toggles apply on Accept.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuItem_Touch : MonoBehaviour
{
    // menu item types
    public enum MenuItemType {List, Toggle, Slider}
    public MenuItemType type = MenuItemType.Toggle;
    public string PlayerPrefsSource;
    public Text itemText;
    public bool selected;

    [Header("List")]
    public string[] items;
    public int index;
    /// <summary>
    /// activeIndex is the applied choice and index the one being browsed; the list text shows them
    /// differently.
    /// </summary>
    public int activeIndex;
    /// <summary>
    /// When hidden, the list text shows only the browsed item in angle brackets instead of every
    /// item.
    /// </summary>
    public bool hidden;
    Resolution[] resolutions;

    [Header("Toggle")]
    public bool on;

    [Header("Slider")]
    public float value;

    private string baseText;

    void OnEnable()
    {
        if (type == MenuItemType.List || type == MenuItemType.Slider){
            Reset_InputHelper.hStep += Change;
        }
    }

    void OnDisable()
    {
        if (type == MenuItemType.List || type == MenuItemType.Slider){
            Reset_InputHelper.hStep -= Change;
        }
    }

    void Start()
    {
        // Captured before any value is appended, so later text updates rebuild from the plain
        // label.
        baseText = itemText.text;
        if (type == MenuItemType.List){
            if (PlayerPrefsSource == "SetResolution")
            {
                resolutions = Screen.resolutions;
                items = new string[resolutions.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = resolutions[i].width + "X" + resolutions[i].height;
                    // If the current resolution is not in the list, index and activeIndex keep
                    // their serialized values.
                    if (Screen.currentResolution.width == resolutions[i].width)
                    {
                        if (Screen.currentResolution.height == resolutions[i].height)
                        {
                            // the starting index
                            index = i;
                            activeIndex = i;
                        }
                    }
                }
            } 
            else
            {
                // specified pref
                index = PlayerPrefs.GetInt(PlayerPrefsSource);
                activeIndex = index;
            }
        }
        else
        if (type == MenuItemType.Toggle){
            if (PlayerPrefsSource == "fullScreen"){
                on = Screen.fullScreen;
            } else if (PlayerPrefsSource == "vSyncCount"){
                on = QualitySettings.vSyncCount > 0;
            } else {
                // pref
                on = PlayerPrefs.GetFloat(PlayerPrefsSource) > 0;
            }
            UpdateToggleText();
        } else
        if (type == MenuItemType.Slider){
            value = PlayerPrefs.GetFloat(PlayerPrefsSource);
            UpdateSliderText();
        }
    }

    public void Selected()
    {
        if (type == MenuItemType.List){
            UpdateListText();
        }
        selected = true;
    }

    public void Unselected()
    {
        if (selected){
            if (type == MenuItemType.List){
                // A list's text replaces the whole label while selected, so leaving restores the
                // label.
                itemText.text = baseText;
            }
            selected = false;
        }
    }

    public void Change(int sign = 1)
    {
        if (!selected){
            return;
        }
        if (type == MenuItemType.List){
            // changing index
            int newIndex = index;
            newIndex += sign;
            // restricting array
            if (newIndex < 0){
                // Wraps both ways: with 3 items, index 0 minus 1 becomes 2 and index 2 plus 1
                // becomes 0.
                index = items.Length-1;
            } else 
            if (newIndex > items.Length-1){
                index = 0;
            } else {
                index = newIndex;
            }
            // text display
            UpdateListText();
        } 
        else
        if (type == MenuItemType.Toggle){
            on = !on;
            itemText.text = baseText + (on ? " YES" : " NO");
        }
        else
        if (type == MenuItemType.Slider){
            // Steps by a tenth, clamps to 0..1 and saves at once: 0.3 down one step gives 0.2 and
            // shows 20%, and 0.95 up one step gives 1.
            value = Mathf.Clamp01(value += (1f*sign)/10f);
            PlayerPrefs.SetFloat(PlayerPrefsSource, value);
            UpdateSliderText();
        }
    }

    public void Accept()
    {
        if (type == MenuItemType.Toggle)
        {
            on = !on;
            if (PlayerPrefsSource == "fullScreen"){
                Screen.fullScreen = on;
            } else if (PlayerPrefsSource == "vSyncCount"){
                QualitySettings.vSyncCount = (on)? 1 : 0;
            } else {
                // Other toggles are stored as 1 or 0, matching the greater-than-zero read in
                // Start.
                PlayerPrefs.SetFloat(PlayerPrefsSource, (on)? 1 : 0);
            }
            UpdateToggleText();
        } else
        if (type == MenuItemType.List)
        {
            if (PlayerPrefsSource == "SetResolution")
            {
                // Keeps the current full-screen mode.
                Screen.SetResolution(resolutions[index].width, resolutions[index].height, Screen.fullScreen);
                activeIndex = index;
            }
            else
            {
                // specified pref
                PlayerPrefs.SetInt(PlayerPrefsSource, index);
                activeIndex = index;
            }
        }
    }

    void UpdateToggleText()
    {
        itemText.text = baseText + (on ? " YES" : " NO");
    }

    void UpdateSliderText()
    {
        int textValue = Mathf.RoundToInt(value * 100f);
        string newText = string.Format(
            "{0} {1}%",
            baseText,
            textValue.ToString()
            );
        itemText.text = newText;
    }

    void UpdateListText()
    {
        string newText = string.Empty;

        if (!hidden)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (i == index)
                {
                    // The browsed item is in the default colour, the applied one in gold (#fc0)
                    // and the others grey, separated by single spaces.
                    newText += items[i].ToUpper();
                }
                else
                if (i == activeIndex)
                {
                    newText += "<color=#fc0>" + items[i].ToUpper() + "</color>";
                }
                else
                {
                    newText += "<color=grey>" + items[i].ToUpper() + "</color>";
                }

                if (i < items.Length-1){
                    newText += " ";
                }
            }
        }
        else
        {
            // Gold marks that the browsed item is already the applied one.
            if (index != activeIndex)
            {
                newText = string.Format("< {0} >", items[index].ToUpper() );
            }
            else
            {
                newText = string.Format("<color=#fc0>< {0} ></color>", items[index].ToUpper() );
            }
        }

        itemText.text = newText;
    }
}
