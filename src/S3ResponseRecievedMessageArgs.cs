using UnityEngine;
using DrareRo;

/// <summary>
/// Message arguments carrying the response of a finished S3 download.
/// </summary>
public class S3ResponseRecievedMessageArgs
{
    public WWW Response;

    /// <summary>
    /// Leaves Response null until a caller assigns it.
    /// </summary>
    public S3ResponseRecievedMessageArgs() { }

    public S3ResponseRecievedMessageArgs(WWW _Response)
    {
        Response = _Response;
    }
}
