/*
 * Exposes a native Ethernet test-card driver to .NET as static methods of one class. Most methods
 * pass their arguments unchanged to EthPINVOKE and return its status code, while the last group
 * binds directly to entry points exported by SydaNiaImp. Handles flow from call to call: an
 * initialization call receives a ushort array for a module or channel handle, and that handle is
 * then passed to the configuration, socket, port, start/stop and read/write calls.
 * Release_Module_ETH takes the handle at the end. The sequential structs mirror native header and
 * frame records, so that arrays of them can be exchanged with the driver.
 */
using System;
using System.Runtime.InteropServices;

namespace calvivan {
	/// <summary>
	/// The class has no fields, so everything that must persist between calls (module handles,
	/// socket handles, port numbers) is kept by the caller or the driver.
	/// </summary>
	public class Eth { 
		/// <summary>
		/// The layout is 8 bytes: two single bytes followed by three UInt16 values, all naturally
		/// aligned, so Pack = 4 adds no padding.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct ETH_ICMPHDR {
			public byte ICMPType;
			public byte ICMPCode;
			public UInt16 ICMPChecksum;
			public UInt16 ICMPIdentifier;
			public UInt16 ICMPSeqNumber;
		}

		/// <summary>
		/// The layout is 20 bytes with no padding: the UInt16 fields sit at even offsets, and
		/// SrcAddr and DstAddr sit at offsets 12 and 16. This matches the field order of an IPv4
		/// header, whose first byte holds the version and the header length as two 4-bit halves.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct ETH_IPHDR {
			public byte version_length;
			public byte typeofService;
			public UInt16 IPpktLength;
			public UInt16 Identification;
			public UInt16 FragmentField;
			public byte timetoLive;
			public byte protocol;
			public UInt16 Checksum;
			public UInt32 SrcAddr;
			public UInt32 DstAddr;
		}

		/// <summary>
		/// The layout is 16 bytes. The destination takes two UInt32 fields (8 bytes), the source
		/// takes a UInt32 plus a UInt16 (6 bytes), and type sits at offset 14.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct ETH_MACHDR {
			public UInt32 DstAddrHi;
			public UInt32 DstAddrLo;
			public UInt32 SrcAddrHi;
			public UInt16 SrcAddrLo;
			public UInt16 type;
		}

		/// <summary>
		/// The layout is 8 bytes: four UInt16 values in the order of a UDP header.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct ETH_UDPHDR {
			public UInt16 UDPSrcPort;
			public UInt16 UDPDstPort;
			public UInt16 UDPLength;
			public UInt16 UDPChecksum;
		}

		/// <summary>
		/// This is the 12-byte element type of the BusList array given to Create_Frame_ETH.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct Ethernet_FRAME {
			public UInt32 Socketentry;
			public UInt32 ipgt;
			public UInt32 SlotTime;
		}

		/// <summary>
		/// The sub-headers are laid out back to back: 16 + 20 + 8 = 44 bytes, with iphdr at offset
		/// 16 and udphdr at offset 36. This is the record exchanged by Get_Headers_ETH and
		/// Alter_Headers_ETH.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct ETH_Headers {
			public ETH_MACHDR machdr;
			public ETH_IPHDR  iphdr;
			public ETH_UDPHDR udphdr;
		}

		/// <summary>
		/// Pack = 1 removes all padding, so the struct is 44 bytes. Each field follows the previous
		/// one directly; for example, IPSrcAddr lands at offset 30, where Pack = 4 would have
		/// padded it to 32. Changing the Pack value shifts every later field and breaks the
		/// exchange with Is_ARP_Reply_ETH, Is_ARP_Request_ETH and Send_ARP_Reply_ETH.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct ARPpacket {
			public UInt32 DstAddrHi;
			public UInt32 DstAddrLo;
			public UInt32 SrcAddrHi;
			public UInt16 SrcAddrLo;
			public UInt16 type;
			public UInt16 HWtype;
			public UInt16 Protocoltype;
			public Byte HWlength;
			public Byte ProtocolLength;
			public UInt16 OperationCode;
			public UInt32 SourceAddrHi;
			public UInt16 SourceAddrLo;
			public UInt32 IPSrcAddr;
			public UInt32 DestAddrHi;
			public UInt16 DestAddrLo;
			public UInt32 IPDstAddr;
		}

		/// <summary>
		/// This has the same 44-byte shape as ETH_Headers, with icmphdr at offset 36 in place of
		/// the UDP header. It is used by Send_PING_Reply_ETH.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct ETH_ICMP_HEADERS {
			public ETH_MACHDR machdr;
			public ETH_IPHDR  iphdr;
			public ETH_ICMPHDR icmphdr;
		}

		public static Int16 Init_Module_ETH(ushort device, ushort moduleNum, ushort[] Handle)
		{
			// Handle is the caller's array for the module handle. The calls below take that handle
			// as a plain ushort value, not as an array.
			Int16 result = EthPINVOKE.Init_Module_ETH(device, moduleNum, Handle);
			return result;
		}

		public static Int16 Release_Module_ETH(ushort Handle)
		{
			// Pass the handle element taken from the array given to Init_Module_ETH or
			// Attach_Module_ETH.
			Int16 result = EthPINVOKE.Release_Module_ETH(Handle);
			return result;
		}

		public static Int16 Get_Error_String_ETH(Int16 result, byte[] errstr) 
		{
			// The first argument is a status code of the kind that the other wrappers return. The
			// text is written into the caller-sized errstr buffer.
			Int16	myresult = EthPINVOKE.Get_Error_String_ETH(result, errstr);
			return myresult;
		}

		public static Int16 Set_MACC_LocalAddr_ETH(ushort Handle, UInt64 MACdstAddr) 
		{
			// The MAC address is carried in a UInt64. The wrapper adds no range check, so values
			// are passed to the driver exactly as given.
			Int16	result = EthPINVOKE.Set_MACC_LocalAddr_ETH(Handle, MACdstAddr);
			return result;
		}

		/// <summary>
		///  Set receiver mode (normal or promiscuous)
		/// </summary>
		public static Int16 Set_Rcv_Mode_ETH(ushort RcvHandle, ushort mode) 
		{
			// The mode value is forwarded without validation, so any rejection of a value comes
			// back as the returned status.
			Int16 result = EthPINVOKE.Set_Rcv_Mode_ETH(RcvHandle, mode);
			return result;
		}

        /// <summary>
        /// Set receiver mode to passively receive IP packets
        /// </summary>
        public static Int16 Set_Rcv_Monitor_All_ETH(ushort handle, ushort options)
        {
            Int16 result = EthPINVOKE.Set_Rcv_Monitor_All_ETH(handle, options);
            return result;
        }
        /// <summary>
        /// Set transmitter mode (MAC or IP emulation)
        /// </summary>
        public static Int16 Set_Xmt_Mode_ETH(ushort handle, ushort mode) 
		{
			Int16 result = EthPINVOKE.Set_Xmt_Mode_ETH(handle, mode);
			return result;
		}

		/// <summary>
		///  Set transmitter options (MAC or IP emulation)
		/// </summary>
		public static Int16 Set_Xmt_Options_ETH(ushort XmtHandle, ushort options) 
		{
			Int16 result = EthPINVOKE.Set_Xmt_Options_ETH(XmtHandle, options);
			return result;
		}

		/// <summary>
		/// Set Local IP destination address
		/// </summary>
		public static Int16 Set_IP_LocalAddr_ETH(ushort handle, UInt32 LocalIPAddr) 
		{
			Int16	result = EthPINVOKE.Set_IP_LocalAddr_ETH(handle, LocalIPAddr);
			return result;
		}

		/// <summary>
		/// Create a transmit socket
		/// </summary>
		public static Int16 Create_XmtSocket_ETH(ushort handle, UInt64 MACdstAddr, UInt32 IPdstAddr, ushort Lmax, ushort[] socketHandle) 
		{
			// The socketHandle array receives the socket handle. Create_Queuing_XmtPort_ETH and
			// Inject_Length_SocketErr_ETH take that handle as a value.
			Int16	result = EthPINVOKE.Create_XmtSocket_ETH(handle, MACdstAddr, IPdstAddr, Lmax, socketHandle);
			return result;
		}

		///<summary>
        /// Create a port for queuing.
        /// </summary>
        public static Int16 Create_Queuing_XmtPort_ETH(ushort XmtHandle, ushort socketHandle, ushort UdpSrc, ushort UdpDst, ushort payloadSize, ushort numbufs, ushort[] xmtport)
		{
			// The xmtport array receives the port number. Write_Queuing_Message_ETH, the
			// Inject_*_PortErr_ETH methods, Alter_Headers_ETH and Get_Headers_ETH take that number
			// as xmtPort or xmtPortin.
			Int16	result = EthPINVOKE.Create_Queuing_XmtPort_ETH( XmtHandle, socketHandle, UdpSrc, UdpDst, payloadSize, numbufs, xmtport);
			return result;
		}

		///<summary>
  		/// Create a receiver for IP-emulation
   		///</summary>
		public static Int16 Create_RcvIPEmulation_ETH(ushort RcvHandle, UInt64 MACsrcAddr, UInt32 IPdstAddr, ushort Socketoptions, ushort[] socketHandle)
		{
			// The socketHandle array receives the receive socket, which Create_Queuing_RcvPort_ETH
			// takes as its socketHandle.
			Int16 result = EthPINVOKE.Create_RcvIPEmulation_ETH(RcvHandle, MACsrcAddr, IPdstAddr, Socketoptions, socketHandle);
			return result;
		}

		///<summary>
		/// Create a port for queuing
		///</summary>
		public static Int16 Create_Queuing_RcvPort_ETH(ushort RcvHandle, ushort socketHandle, UInt32 IPsrcAddr, ushort UdpSrc, ushort UdpDst, ushort payloadSize, ushort numbufs, ushort[] rcvport) {
			// The rcvport array receives the port number that Read_Queuing_Message_ETH takes as
			// rcvPort.
			Int16	result	= EthPINVOKE.Create_Queuing_RcvPort_ETH( RcvHandle, socketHandle, IPsrcAddr, UdpSrc, UdpDst, payloadSize, numbufs, rcvport);
			return result;
		}

		///<summary>
     	/// Write a queuing message to the specified port
     	///</summary>
        public static Int16 Write_Queuing_Message_ETH(ushort Handle, ushort xmtPort, ushort bufsize, UInt32[] xmtdata) {
			// Data is supplied as UInt32 words here, whereas ETH_Xmit takes bytes. Because bufsize
			// is a ushort it cannot exceed 65535, and nothing here compares it with the length of
			// xmtdata.
			Int16	result	= EthPINVOKE.Write_Queuing_Message_ETH(Handle, xmtPort, bufsize, xmtdata);
			return result;
		}

		/// <summary>
		/// Set the speed of the transmitter/receiver
		/// </summary>	
		public static Int16 Set_Speed_ETH(ushort handle, UInt32 Speed) {
			Int16	result	= EthPINVOKE.Set_Speed_ETH(handle, Speed);
			return result;
		}

		/// <summary>
		///  Set interframe time delay for transmitter
		/// </summary>
		public static Int16 Set_Frame_Time_ETH(ushort handle, UInt32 frameTime) {
			Int16	result	= EthPINVOKE.Set_Frame_Time_ETH(handle, frameTime);
			return result;
		}

		///<summary>
		/// Set transmitter to transmit multiple bus-list cycles to generate multiple interrupts
		///</summary>
		public static Int16 Set_Xmt_BusListCount_ETH(ushort handle, uint count) 
		{
			Int16 result = EthPINVOKE.Set_Xmt_BusListCount_ETH(handle, count);
			return result;
		}

		/// <summary>
		/// Get the number of received packets
		/// </summary>
		public static Int16 Get_Rcvd_Msg_Count_ETH(ushort handle, UInt32[] msgcount) 
		{
			Int16 result = EthPINVOKE.Get_Rcvd_Msg_Count_ETH(handle, msgcount);
			return result;
		}

		/// <summary>
	    /// Read a queue message from the port specified
		/// </summary>
		public static Int16 Read_Queuing_Message_ETH(ushort Handle, ushort rcvPort, ushort[] rdCount, byte[] data) {
			// No size argument accompanies data, unlike buffSize in Read_Seq_Monitor_ETH. The
			// count comes through the rdCount array.
			Int16 result = EthPINVOKE.Read_Queuing_Message_ETH(Handle, rcvPort, rdCount, data);
			return result;
		}

		/// <summary>
		/// Get sequential monitor data
		/// </summary>
		public static Int16 Read_Seq_Monitor_ETH(ushort RcvHandle, byte[] buffer, UInt32 buffSize, ushort[] nummsgs) {
			// buffSize gives the driver the length of the buffer. The nummsgs array is used for
			// the message count.
			Int16 result = EthPINVOKE.Read_Seq_Monitor_ETH(RcvHandle, buffer, buffSize, nummsgs);
			return result;
		}

		/// <summary>
		/// Get the 64-bit time tag value
		/// </summary>
		public static Int16 Get_TimeTag_ETH(ushort handle, UInt32[] highttag, UInt32[] lottag) {
			// The 64-bit tag comes back split across two arrays. Combine them as
			// ((ulong)highttag[0] << 32) | lottag[0]. For example, a high part of 1 and a low part
			// of 5 give 4294967301.
			Int16 result = EthPINVOKE.Get_TimeTag_ETH(handle, highttag, lottag);
			return result;
		}

		/// <summary>
		///  Start the receiver
		/// </summary>
		public static Int16 Start_Rcv_ETH(ushort Handle) {
			Int16 result = EthPINVOKE.Start_Rcv_ETH(Handle);
			return result;
		}

		/// <summary>
		/// Start the transmitter  
		/// </summary>
		public static Int16 Start_Xmt_ETH(ushort Handle) {
			Int16 result = EthPINVOKE.Start_Xmt_ETH(Handle);
			return result;
		}

		/// <summary>
		/// Stop the receiver
		/// </summary>
		public static Int16 Stop_Rcv_ETH(ushort Handle) {
			Int16 result = EthPINVOKE.Stop_Rcv_ETH(Handle);
			return result;
		}

		/// <summary>
		/// Stop the transmitter 
		/// </summary>
		public static Int16 Stop_Xmt_ETH(ushort Handle) {
			Int16 result = EthPINVOKE.Stop_Xmt_ETH(Handle);
			return result;
		}

		/// <summary>
		///  Initialize an Ethernet module as a transmitter or receiver
		/// </summary>
		public static Int16 Init_Channel_ETH(UInt16 device_num, UInt16 inputModule_num, UInt16 moduletype, UInt16[] handle) {
			Int16 result = EthPINVOKE.Init_Channel_ETH(device_num, inputModule_num, moduletype, handle);
			return result;
		}
		/// <summary>
		/// Set the highest available memory address
		/// </summary>
		public static Int16 Set_Reconstructor_Highest_Mem_ETH(ushort handle, UInt32 offset) {
			// This offset is the value that Get_Reconstructor_Quarter_Size_ETH depends on, so call
			// this method first.
			Int16 result = EthPINVOKE.Set_Reconstructor_Highest_Mem_ETH(handle, offset);
			return result;
		}

		/// <summary>
		/// Reconstructor support
		/// Assumes that the address was set by calling Set_Reconstructor_Highest_Mem_ETH
		/// </summary>
		public static Int16 Get_Reconstructor_Quarter_Size_ETH(ushort handle, UInt32[] quarter) {
			// The result comes through the first element of the quarter array.
			Int16 result = EthPINVOKE.Get_Reconstructor_Quarter_Size_ETH(handle, quarter);
			return result;
		}

		/// <summary>
		/// Write data to the highest memory address
		/// </summary>
		public static Int16 Write_Reconstructor_Data_ETH(ushort handle, UInt32 offset, byte[] data, UInt32 chars2copy) {
			// chars2copy is passed separately from the data array. The wrapper does not compare it
			// with data.Length.
			Int16 result = EthPINVOKE.Write_Reconstructor_Data_ETH(handle, offset, data, chars2copy);
			return result;
		}

		/// <summary>
		/// Get the status of a specific interrupt status register
		/// </summary>
		public static Int16 Get_Interrupt_Status_ETH(ushort handle, UInt32[] status) {
			// A word read here can be handed straight to Clear_Interrupt_Status_ETH.
			Int16 result = EthPINVOKE.Get_Interrupt_Status_ETH(handle, status);
			return result;
		}

		/// <summary>
		/// Clear the specified interrupt. Only the bits set in the status word clear the interrupt
		/// </summary>
		public static Int16 Clear_Interrupt_Status_ETH(ushort handle, UInt32 status)  {
			// For example, a status of 0x5 clears only bits 0 and 2 and leaves the other
			// interrupts pending.
			Int16 result = EthPINVOKE.Clear_Interrupt_Status_ETH(handle, status);
			return result;
		}

		/// <summary>
		/// Peek the internal memory location
		/// </summary>
		public static Int16 Peek_ETH(ushort handle, UInt32 offset, UInt32[] data) {
			// The word read at offset is delivered through data.
			Int16 result = EthPINVOKE.Peek_ETH(handle, offset, data);
			return result;
		}

		/// <summary>
		/// Get the Xmt Packet Count for the ethernet module
		/// </summary>
		public static Int16 Get_Xmt_PktCount_ETH(ushort handle, UInt32[] count) {
			Int16 result = EthPINVOKE.Get_Xmt_PktCount_ETH(handle, count);
			return result;
		}

		/// <summary>
		/// Send an arp request to the specified address.
		/// </summary>
		public static Int16 Send_ARP_Request_ETH(ushort handle, UInt32 destIPaddr, UInt32 srcIPaddr) {
			// Both addresses are UInt32 values, one of the forms in which the IP header structs
			// hold addresses.
			Int16 result = EthPINVOKE.Send_ARP_Request_ETH(handle, destIPaddr, srcIPaddr);
			return result;
		}


		/// <summary>
		/// Send a ping request to the specified address. 
		/// </summary>
		public static Int16 Send_PING_Request_ETH(ushort handle, UInt32 MACdestinationHi, UInt32 MACdestinationLo, UInt32 IPDestination, UInt32 IPSource) {
			// The destination MAC is given as two UInt32 halves, like the Hi/Lo fields of
			// ETH_MACHDR.
			Int16 result = EthPINVOKE.Send_PING_Request_ETH(handle, MACdestinationHi, MACdestinationLo, IPDestination, IPSource);
			return result;
		}

		public static Int16 Attach_Module_ETH(ushort device_num, ushort module_num, ushort[] handle) 
		{

			// This has the same parameter shape as Init_Module_ETH, and the handle array is used
			// the same way.
			Int16 result = EthPINVOKE.Attach_Module_ETH(device_num, module_num, handle);
			return result;
		}

		/// <summary>
		/// Inject an IP error
		/// </summary>
		public static Int16 Inject_FragmentSize_PortErr_ETH(ushort handle, ushort xmtPortin, ushort errType) {
			// errType is forwarded unchanged and applies to the port identified by xmtPortin.
			Int16 result = EthPINVOKE.Inject_FragmentSize_PortErr_ETH(handle, xmtPortin, errType);
			return result;
		}

		/// <summary>
		/// Inject an IP error
		/// </summary>
		public static Int16 Inject_IPChecksum_PortErr_ETH(ushort handle, ushort xmtPortin, ushort errType)
		{
			// This is the same forwarding pattern as the fragment-size injection, but it targets
			// the IP checksum of the given port.
			Int16 result = EthPINVOKE.Inject_IPChecksum_PortErr_ETH(handle, xmtPortin, errType);
			return result;
		}

		/// <summary>
		/// Inject a Length Error
		/// </summary>
		public static Int16 Inject_Length_SocketErr_ETH(ushort handle, ushort sockethandle, ushort errType, ushort length)
		{
			// This works on a socket handle rather than a port. length is passed along with
			// errType.
			Int16 result = EthPINVOKE.Inject_Length_SocketErr_ETH(handle, sockethandle, errType, length);
			return result;
		}

		/// <summary>
		/// The ETH_* group returns an Int32 status rather than an Int16, so keep the two kinds of
		/// result apart in caller code.
		/// </summary>
		public static Int32 ETH_Reset(ushort device, ushort module, ushort[] ethHandle) {
			Int32 result = EthPINVOKE.ETH_Reset(device, module, ethHandle);
			return result;
		}

		/// <summary>
		/// ethHandle is an Int32, so a ushort handle taken from ETH_Reset widens to it implicitly.
		/// </summary>
		public static Int32 ETH_Xmit(Int32 ethHandle, ushort xmtPort, ushort bufsize, byte[] ethBuffer) {
			Int32 result = EthPINVOKE.ETH_Xmit(ethHandle, xmtPort, bufsize, ethBuffer);
			return result;
		}

		public static Int32	ETH_Rcv(byte[] rcvdata, ushort nummsg, byte[] ethBuffer, UInt32[] numCharsRcved, UInt64[] timeTag, UInt32[] status, UInt32[] srcAddr, UInt32[] dstAddr, ushort[] srcPort, ushort[] dstPort) {
			// No module handle is passed. Each output array (counts, time tags, status, addresses
			// and ports) is filled by the driver in parallel with the others, and nummsg is passed
			// alongside them.
			Int32	result	= EthPINVOKE.ETH_Rcv(rcvdata, nummsg, ethBuffer, numCharsRcved, timeTag, status, srcAddr, dstAddr, srcPort, dstPort);
			return result;
		}

		/// <summary>
		/// These declarations skip EthPINVOKE and call SydaNiaImp directly. With [In, Out]
		/// LPArray, the marshaller copies the struct elements to native memory and back, so fields
		/// written by the driver appear in the caller's array after the call.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Create_Frame_ETH")]
		public static extern short Create_Frame_ETH(ushort handle, [In, Out, MarshalAs(UnmanagedType.LPArray)] Eth.Ethernet_FRAME[] BusList);

		/// <summary>
		/// replyReceived and pArpRequest are both in/out arrays and are marshaled back to the
		/// caller.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Is_ARP_Reply_ETH")]
		public static extern short Is_ARP_Reply_ETH(ushort handle, [In, Out, MarshalAs(UnmanagedType.LPArray)] uint[] replyReceived, [In, Out, MarshalAs(UnmanagedType.LPArray)] Eth.ARPpacket[] pArpRequest);

		/// <summary>
		/// This has the same signature as Is_ARP_Reply_ETH and takes the same kinds of arrays.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Is_ARP_Request_ETH")]
		public static extern short Is_ARP_Request_ETH(ushort handle, [In, Out, MarshalAs(UnmanagedType.LPArray)] uint[] replyReceived, [In, Out, MarshalAs(UnmanagedType.LPArray)] Eth.ARPpacket[] pArpRequest);

		/// <summary>
		/// This takes the same ARPpacket array type that Is_ARP_Request_ETH fills, so that array
		/// can be passed here directly.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Send_ARP_Reply_ETH")]
		public static extern short Send_ARP_Reply_ETH(ushort handle, [In, Out, MarshalAs(UnmanagedType.LPArray)] Eth.ARPpacket[] pArpRequest);

		/// <summary>
		/// pPINGrequest uses the 44-byte ETH_ICMP_HEADERS layout, and charsize is passed along with
		/// it.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Send_PING_Reply_ETH")]
		public static extern short Send_PING_Reply_ETH(ushort handle, [In, Out, MarshalAs(UnmanagedType.LPArray)] Eth.ETH_ICMP_HEADERS[] pPINGrequest, uint charsize);

		/// <summary>
		/// This has the same signature as Get_Headers_ETH, so an array filled by that call can be
		/// edited and passed here for the same xmtPortin.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Alter_Headers_ETH")]
		public static extern short Alter_Headers_ETH(ushort handle, ushort xmtPortin, [In, Out, MarshalAs(UnmanagedType.LPArray)] Eth.ETH_Headers[] header);

		/// <summary>
		/// The header array is marshaled in and out for the port given by xmtPortin.
		/// </summary>
		[DllImport("SydaNiaImp", EntryPoint="CSharp_calvivan_Eth_Get_Headers_ETH")]
		public static extern short Get_Headers_ETH(ushort handle, ushort xmtPortin, [In, Out, MarshalAs(UnmanagedType.LPArray)] Eth.ETH_Headers[] header);

	}

}
