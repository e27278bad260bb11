/*
 * Defines a base exception for roulette errors and two subclasses that reject play confirmation:
 * the roulette is not active, or tickets are short.
 */
using System;

/// <summary>
/// ルーレット例外基底
/// </summary>
public class RouletteException : Exception
{
	public RouletteException()
	{
	}

	public RouletteException(string message) : base(message)
	{
	}
}

/// <summary>
/// ルーレットが開催中でない
/// </summary>
public class RouletteNotActiveException : RouletteException
{
	public RouletteNotActiveException()
	{
	}
}

/// <summary>
/// チケットが足りない
/// </summary>
public class RouletteTicketNotEnoughException : RouletteException
{
	public RouletteTicketNotEnoughException()
	{
	}
}
