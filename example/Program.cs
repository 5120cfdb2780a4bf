// Opens a transmitting and a receiving module, sends two messages and prints what the receiver read.
using System;
using System.Text;
using calvivan;

const uint XmtIP = 0x0A000001, RcvIP = 0x0A000002;
// Each one-element array takes a single value written by the driver. socket is shared, so the
// receive port must be created from it before Create_XmtSocket_ETH overwrites it.
ushort[] xmt = new ushort[1], rcv = new ushort[1], socket = new ushort[1], xmtPort = new ushort[1], rcvPort = new ushort[1];
// The bitwise | runs every call even after one fails, so Check gets the OR of all their statuses.
Check(Eth.Init_Module_ETH(0, 1, xmt) | Eth.Init_Module_ETH(0, 2, rcv) | Eth.Set_IP_LocalAddr_ETH(xmt[0], XmtIP));
Check(Eth.Create_RcvIPEmulation_ETH(rcv[0], 0, RcvIP, 0, socket));
Check(Eth.Create_Queuing_RcvPort_ETH(rcv[0], socket[0], XmtIP, 5000, 5001, 64, 8, rcvPort));
Check(Eth.Create_XmtSocket_ETH(xmt[0], 0x020000000A02, RcvIP, 1500, socket));
// UDP 5000 to 5001 and the 64-byte payload match the receive port, so both messages reach it.
Check(Eth.Create_Queuing_XmtPort_ETH(xmt[0], socket[0], 5000, 5001, 64, 8, xmtPort));
Check(Eth.Start_Rcv_ETH(rcv[0]) | Eth.Start_Xmt_ETH(xmt[0]));
foreach (string message in new[] { "first message", "second message" })
	Check(Eth.ETH_Xmit(xmt[0], xmtPort[0], (ushort)message.Length, Encoding.ASCII.GetBytes(message)));

uint[] sent = new uint[1], received = new uint[1];
Check(Eth.Get_Xmt_PktCount_ETH(xmt[0], sent) | Eth.Get_Rcvd_Msg_Count_ETH(rcv[0], received));
Console.WriteLine($"sent {sent[0]}, received {received[0]}");
ushort[] rdCount = new ushort[1];
byte[] data = new byte[64];
// Stops on a non-zero status or when rdCount[0] is 0, which an emptied queue reports with status
// 0.
while (Eth.Read_Queuing_Message_ETH(rcv[0], rcvPort[0], rdCount, data) == 0 && rdCount[0] > 0)
	Console.WriteLine($"read {rdCount[0]} bytes: {Encoding.ASCII.GetString(data, 0, rdCount[0])}");
Check(Eth.Release_Module_ETH(xmt[0]) | Eth.Release_Module_ETH(rcv[0]));

static void Check(int status) {
	if (status != 0) throw new Exception($"status {status}");
}
