/*
 * Holds a socket server's status code and name; CodeCount equals the number of codes declared
 * before it.
 */
using UnityEngine;
using Api;
using UniPromise;
using UniRx;

public class SocketServerStatus {

	public enum Code { Available, UnderMaintenance, RoomCountOverLimit, ConnectionOverLimit, ErrorResponse, OtherError, CodeCount };

	public SocketServerStatus.Code code;
	public string name;
}
