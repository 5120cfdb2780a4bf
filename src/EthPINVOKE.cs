/*
 * The entry points of the driver SydaNiaImp that Eth calls through this class. Arrays are marshaled
 * in and out, so that what the driver writes into them reaches the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace calvivan {
	/// <summary>
	/// Each extern is resolved from SydaNiaImp on its first call, so a missing library or a wrong
	/// EntryPoint string shows up only then, as DllNotFoundException or
	/// EntryPointNotFoundException. Every EntryPoint is CSharp_calvivan_Eth_ followed by the
	/// member's own name. Statuses come back as short, except from ETH_Reset, ETH_Xmit and ETH_Rcv,
	/// which return int; the tests treat 0 as success.
	/// </summary>
	class EthPINVOKE {
		/// <summary>
		/// The new handle lands in Handle[0], and later calls take it by value. In the tests,
		/// Attach_Module_ETH on the same device and module returns this handle until
		/// Release_Module_ETH runs, and fails after that.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Init_Module_ETH")]
		public static extern short Init_Module_ETH(ushort device, ushort moduleNum, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] Handle);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Release_Module_ETH")]
		public static extern short Release_Module_ETH(ushort Handle);
		/// <summary>
		/// result is a status from another call. The tests pass a 64-byte errstr, decode it as
		/// ASCII and trim trailing zero bytes.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Get_Error_String_ETH")]
		public static extern short Get_Error_String_ETH(Int16 result, [In, Out, MarshalAs(UnmanagedType.LPArray)] byte[] errstr);
		/// <summary>
		/// The 48-bit MAC sits in the low bits of the UInt64. In the tests, 0x020000000A01 reads
		/// back through Peek_ETH as 0x0A01 at byte offset 0 and 0x0200 at offset 4.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Set_MACC_LocalAddr_ETH")]
		public static extern short Set_MACC_LocalAddr_ETH(ushort Handle, UInt64 MACdstAddr);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Set_Rcv_Mode_ETH")]
		public static extern short Set_Rcv_Mode_ETH(ushort RcvHandle, ushort mode);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Set_Rcv_Monitor_All_ETH")]
		public static extern short Set_Rcv_Monitor_All_ETH(ushort handle, ushort options);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Set_Xmt_Mode_ETH")]
		public static extern short Set_Xmt_Mode_ETH(ushort handle, ushort mode);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Set_Xmt_Options_ETH")]
		public static extern short Set_Xmt_Options_ETH(ushort XmtHandle, ushort options);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Set_IP_LocalAddr_ETH")]
		public static extern short Set_IP_LocalAddr_ETH(ushort handle, UInt32 LocalIPAddr);
		/// <summary>
		/// Writes a socket handle into socketHandle[0]. Create_Queuing_XmtPort_ETH and
		/// Inject_Length_SocketErr_ETH take that handle, so the socket must be created first.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Create_XmtSocket_ETH")]
		public static extern short Create_XmtSocket_ETH(ushort handle, UInt64 MACdstAddr, UInt32 IPdstAddr, ushort Lmax, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] socketHandle);
		/// <summary>
		/// A receive port takes only messages whose UDP source and destination match its own. In
		/// the tests, a message from a second port aimed at 2001 instead of 2000 leaves the
		/// transmitter but is not counted by the receiver.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Create_Queuing_XmtPort_ETH")]
		public static extern short Create_Queuing_XmtPort_ETH(ushort XmtHandle, ushort socketHandle, ushort UdpSrc, ushort UdpDst, ushort payloadSize, ushort numbufs, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] xmtport);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Create_RcvIPEmulation_ETH")]
		public static extern short Create_RcvIPEmulation_ETH(ushort RcvHandle, UInt64 MACsrcAddr, UInt32 IPdstAddr, ushort Socketoptions, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] socketHandle);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Create_Queuing_RcvPort_ETH")]
		public static extern short Create_Queuing_RcvPort_ETH(ushort RcvHandle, ushort socketHandle, UInt32 IPsrcAddr, ushort UdpSrc, ushort UdpDst, ushort payloadSize, ushort numbufs, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] rcvport);
		/// <summary>
		/// The data travels as UInt32 words while bufsize counts bytes, and the first byte is the
		/// low byte of the first word. For example, bytes 1 to 8 are the words 0x04030201 and
		/// 0x08070605, and a bufsize of 5 uses only the low byte of the second word. The call fails
		/// after Stop_Xmt_ETH.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Write_Queuing_Message_ETH")]
		public static extern short Write_Queuing_Message_ETH(ushort Handle, ushort xmtPort, ushort bufsize, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] xmtdata);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Set_Speed_ETH")]
		public static extern short Set_Speed_ETH(ushort handle, UInt32 Speed);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Set_Frame_Time_ETH")]
		public static extern short Set_Frame_Time_ETH(ushort handle, UInt32 frameTime);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Set_Xmt_BusListCount_ETH")]
		public static extern short Set_Xmt_BusListCount_ETH(ushort handle, uint count);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Get_Rcvd_Msg_Count_ETH")]
		public static extern short Get_Rcvd_Msg_Count_ETH(ushort handle, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] msgcount);
		/// <summary>
		/// Writes the message length into rdCount[0] and the bytes into data, which should hold the
		/// port's payloadSize. On an empty queue the call still returns 0, with rdCount[0] set to
		/// 0.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Read_Queuing_Message_ETH")]
		public static extern short Read_Queuing_Message_ETH(ushort Handle, ushort rcvPort, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] rdCount, [In, Out, MarshalAs(UnmanagedType.LPArray)] byte[] data);
		/// <summary>
		/// Each record is a 2-byte length, then 44 bytes of headers, then the payload at byte 46;
		/// nummsgs[0] gets the record count. A record that does not fit in buffSize waits for the
		/// next call: with 60 bytes, a 49-byte record fits but a following 47-byte one does not.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Read_Seq_Monitor_ETH")]
		public static extern short Read_Seq_Monitor_ETH(ushort RcvHandle, [In, Out, MarshalAs(UnmanagedType.LPArray)] byte[] buffer, UInt32 buffSize, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] nummsgs);
		/// <summary>
		/// The 64-bit tag comes split into two halves. The tests join them as high &lt;&lt; 32 |
		/// low and see the value grow by at least 20000 over a 20 ms sleep.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Get_TimeTag_ETH")]
		public static extern short Get_TimeTag_ETH(ushort handle, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] highttag, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] lottag);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Start_Rcv_ETH")]
		public static extern short Start_Rcv_ETH(ushort Handle);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Start_Xmt_ETH")]
		public static extern short Start_Xmt_ETH(ushort Handle);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Stop_Rcv_ETH")]
		public static extern short Stop_Rcv_ETH(ushort Handle);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Stop_Xmt_ETH")]
		public static extern short Stop_Xmt_ETH(ushort Handle);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Init_Channel_ETH")]
		public static extern short Init_Channel_ETH(UInt16 device_num, UInt16 inputModule_num, UInt16 moduletype, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt16[] handle);
		/// <summary>
		/// In the tests, 0x8000 gives a quarter size of 0x2000, and asking for the quarter size
		/// before this call fails. Write_Reconstructor_Data_ETH then accepts 4 bytes at 0x7FFC,
		/// which end at 0x8000, and rejects them at 0x7FFD.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Set_Reconstructor_Highest_Mem_ETH")]
		public static extern short Set_Reconstructor_Highest_Mem_ETH(ushort handle, UInt32 offset);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Get_Reconstructor_Quarter_Size_ETH")]
		public static extern short Get_Reconstructor_Quarter_Size_ETH(ushort handle, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] quarter);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Write_Reconstructor_Data_ETH")]
		public static extern short Write_Reconstructor_Data_ETH(ushort handle, UInt32 offset, [In, Out, MarshalAs(UnmanagedType.LPArray)] byte[] data, UInt32 chars2copy);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Get_Interrupt_Status_ETH")]
		public static extern short Get_Interrupt_Status_ETH(ushort handle, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] status);
		/// <summary>
		/// Clears only the bits set in status: a value of 1 survives clearing 2 and becomes 0 after
		/// clearing 1.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Clear_Interrupt_Status_ETH")]
		public static extern short Clear_Interrupt_Status_ETH(ushort handle, UInt32 status);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Peek_ETH")]
		public static extern short Peek_ETH(ushort handle, UInt32 offset, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] data);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Get_Xmt_PktCount_ETH")]
		public static extern short Get_Xmt_PktCount_ETH(ushort handle, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] count);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Send_ARP_Request_ETH")]
		public static extern short Send_ARP_Request_ETH(ushort handle, UInt32 destIPaddr, UInt32 srcIPaddr);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Send_PING_Request_ETH")]
		public static extern short Send_PING_Request_ETH(ushort handle, UInt32 MACdestinationHi, UInt32 MACdestinationLo, UInt32 IPDestination, UInt32 IPSource);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Attach_Module_ETH")]
		public static extern short Attach_Module_ETH(ushort device_num, ushort module_num, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] handle);
		/// <summary>
		/// errType 1 turns an injection on and 0 turns it off. With all three on, the tests see a
		/// received status of 7 and the socket's injected length of 7 in the UDP length; with all
		/// off they see 0 and 72.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Inject_FragmentSize_PortErr_ETH")]
		public static extern short Inject_FragmentSize_PortErr_ETH(ushort handle, ushort xmtPortin, ushort errType);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Inject_IPChecksum_PortErr_ETH")]
		public static extern short Inject_IPChecksum_PortErr_ETH(ushort handle, ushort xmtPortin, ushort errType);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Inject_Length_SocketErr_ETH")]
		public static extern short Inject_Length_SocketErr_ETH(ushort handle, ushort sockethandle, ushort errType, ushort length);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_ETH_Reset")]
		public static extern int ETH_Reset(ushort device, ushort module, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] ethHandle);
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_ETH_Xmit")]
		public static extern int ETH_Xmit(Int32 ethHandle, ushort xmtPort, ushort bufsize, [In, Out, MarshalAs(UnmanagedType.LPArray)] byte[] ethBuffer);
		/// <summary>
		/// Takes no handle. The result is the number of messages read, at most nummsg, and 0 once
		/// none are left. Each per-message array needs nummsg entries, and ethBuffer gets 44 bytes
		/// of headers per message.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_ETH_Rcv")]
		public static extern int ETH_Rcv([In, Out, MarshalAs(UnmanagedType.LPArray)] byte[] rcvdata, ushort nummsg, [In, Out, MarshalAs(UnmanagedType.LPArray)] byte[] ethBuffer, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] numCharsRcved, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt64[] timeTag, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] status, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] srcAddr, [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] dstAddr, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] srcPort, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] dstPort);
	}
}
