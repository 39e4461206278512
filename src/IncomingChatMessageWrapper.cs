/*
 * Carries one chat message; the constructor stamps it with the current UTC time in milliseconds
 * since 1970.
 */
using System;

public class IncomingChatMessageWrapper
{
	public bool isSystemMessage;
	public long timestamp;
	public UserMetadata sender;
	public string message;
	public bool ignoreLobby;
	public string color;

	public IncomingChatMessageWrapper()
	{
		TimeSpan sinceEpoch = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
		timestamp = (long)sinceEpoch.TotalMilliseconds;
	}
}
