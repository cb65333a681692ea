/*
 * Holds a login flag and a user name behind the isLogin and uname properties, which assign without
 * checks. Until set, they read false and null.
 */
#pragma warning disable 1591

public sealed class AuthState
{
    private bool isLoggedIn;

    private string userName;

    public AuthState()
    {
    }

    public bool isLogin
    {
        get
        {
            return isLoggedIn;
        }
        set
        {
            isLoggedIn = value;
        }
    }

    public string uname
    {
        get
        {
            return userName;
        }
        set
        {
            userName = value;
        }
    }
}

#pragma warning restore 1591
