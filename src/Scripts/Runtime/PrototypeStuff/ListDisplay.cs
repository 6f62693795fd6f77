/*
 * Holds inspector-editable lists next to two static option tables: Values has three names, and
 * ValueLists has three lists of three strings. Nothing in this class reads them.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListDisplay : MonoBehaviour
{
  public List<float> Ranges;
  public string SingleValueDropDown;
  public List<string> ValueDropdowns;

  public static string[] Values = new string[] {
        "House", "Street", "Tree",
    };

  public static List<string>[] ValueLists = new List<string>[] {
        new List<string>() {"1", "2", "3",},
        new List<string>() {"House", "Street", "Tree",},
        new List<string>() {"Red", "Blue", "White",},
    };
}
