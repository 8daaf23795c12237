/*
 * Shows short text notices by reusing a fixed set of labels in turn; AddNotify writes into the
 * next label, restarts its colour tween and repacks the grid, and CloseMe, given the finished
 * tween, hides that label and resets its colour.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUINotify : MonoBehaviour
{
    public UIGrid grid;

    public UILabel[] labels;

    public static NGUINotify _instance;

    public int index;

    private List<UILabel> llist = new List<UILabel>();

    void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AddNotify(string s)
    {
        // Wraps to the first label after the last, so with 3 labels a fourth notice overwrites the
        // first.
        if (index > labels.Length - 1)
        {
            index = 0;
        }
        labels[index].text = s;
        labels[index].gameObject.SetActive(true);
        labels[index].gameObject.GetComponent<TweenColor>().enabled = true;
        labels[index].gameObject.GetComponent<TweenColor>().Reset();
        grid.Reposition();
        index++;
    }

    public void CloseMe(Object src)
    {
        (src as TweenColor).gameObject.SetActive(false);
        (src as TweenColor).gameObject.GetComponent<UILabel>().color = Color.white;
        grid.Reposition();
    }
}
