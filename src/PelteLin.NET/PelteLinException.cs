using System;

namespace PelteLin.NET
{

/// <summary> The basic exception class of the library.
/// 
/// </summary>
public class PelteLinException : System.SystemException
{
/// <summary>
/// Thrown by SJQueries when its pool of 100 queries is used up.
/// </summary>
public PelteLinException() 
{
}

public PelteLinException(System.String sInfo) : base(sInfo)
{
}
}
}
