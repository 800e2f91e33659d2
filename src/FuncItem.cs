/*
 * Plain data record for a named entry: a display string, a side flag and a position index.
 */
using System;

public class FuncItem
{
    private String _name;
    private int _index;
    private String _show = "0";
    private int _isleft = -1; //左边的list,如果设为0,是右边的list

    /// <summary>
    /// This constructor does not set index, so it stays 0.
    /// </summary>
    public FuncItem(String name, int isleft, String show)
    {
        _name = name;
        _show = show;
        _isleft = isleft;
    }

    /// <summary>
    /// Leaves name null, show "0", isleft -1 and index 0.
    /// </summary>
    public FuncItem()
    {
    }

    public String name
    {
        get { return _name; }
        set { _name = value; }
    }

    public String show
    {
        get { return _show; }
        set { _show = value; }
    }

    public int isleft
    {
        get { return _isleft; }
        set { _isleft = value; }
    }

    public int index
    {
        get { return _index; }
        set { _index = value; }
    }
}
