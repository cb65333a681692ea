#pragma warning disable 1591

/// <summary>
/// Envelope of code, message, ttl and an AuthState payload. Every member stays zero or null until
/// set, so callers reading data must handle null.
/// </summary>
public sealed class ApiResponse
{
    private int responseCode;

    private AuthState responseData;

    private string responseMessage;

    private int responseTtl;

    public ApiResponse()
    {
    }

    public int code
    {
        get
        {
            return responseCode;
        }
        set
        {
            responseCode = value;
        }
    }

    public AuthState data
    {
        get
        {
            return responseData;
        }
        set
        {
            responseData = value;
        }
    }

    public string message
    {
        get
        {
            return responseMessage;
        }
        set
        {
            responseMessage = value;
        }
    }

    public int ttl
    {
        get
        {
            return responseTtl;
        }
        set
        {
            responseTtl = value;
        }
    }
}

#pragma warning restore 1591
