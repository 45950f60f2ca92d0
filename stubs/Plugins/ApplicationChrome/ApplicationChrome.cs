// Stand-in for ApplicationChrome (the Android status and navigation bar utility): the navigation bar state
// is kept and each change is logged.
using UnityEngine;

public static class ApplicationChrome
{
    public enum States { Unknown, Visible, VisibleOverContent, TranslucentOverContent, Hidden }

    static States _navigationBarState = States.Unknown;

    public static States navigationBarState
    {
        get { return _navigationBarState; }
        set
        {
            if (_navigationBarState == value) return;
            _navigationBarState = value;
            Debug.Log("[ApplicationChrome] navigation bar " + value);
        }
    }
}
