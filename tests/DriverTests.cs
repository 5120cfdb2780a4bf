/*
 * Runs the Eth binding against device 0. Each test opens modules, sets up sockets and ports, sends
 * from one module and checks what the same or another module reads back. Every handle a test opens
 * goes into handles, and xUnit calls Dispose after each test, so those modules are released
 * whatever the outcome. The helpers turn the one-element out arrays into plain values and assert
 * status 0 on the way. Received reads up to eight messages with ETH_Rcv as soon as it is
 * constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using calvivan;
using Xunit;

// One class, so that the tests run one at a time on the one stand-in card of the process.
public class DriverTests : IDisposable {
	const ulong MacA = 0x02000000_0A01, MacB = 0x02000000_0A02;
	const uint IpA = 0x0A000001, IpB = 0x0A000002;
	/// <summary>
	/// Dispose ignores the statuses it gets, so a handle a test has already released, as
	/// ModulesOpenAttachAndRelease does, is released again without failing the test.
	/// </summary>
	readonly List<ushort> handles = new List<ushort>();

	public void Dispose() => handles.ForEach(h => Eth.Release_Module_ETH(h));

	static void Ok(int status) => Assert.Equal(0, status);

	ushort Open(ushort module, ulong mac, uint ip) {
		var h = new ushort[1];
		Ok(Eth.Init_Module_ETH(0, module, h));
		// The handle is recorded before the MAC and IP are set, so the module is still released if
		// either setting fails.
		handles.Add(h[0]);
		Ok(Eth.Set_MACC_LocalAddr_ETH(h[0], mac));
		Ok(Eth.Set_IP_LocalAddr_ETH(h[0], ip));
		return h[0];
	}

	// A started transmitter with a port from UDP 1000 to 2000 of B.
	static ushort XmtPort(ushort h, ushort[] socket) {
		var port = new ushort[1];
		Ok(Eth.Create_XmtSocket_ETH(h, MacB, IpB, 1500, socket));
		Ok(Eth.Create_Queuing_XmtPort_ETH(h, socket[0], 1000, 2000, 64, 4, port));
		// Start comes after the port exists, and Write_Queuing_Message_ETH on the port fails again
		// once Stop_Xmt_ETH has run.
		Ok(Eth.Start_Xmt_ETH(h));
		return port[0];
	}

	/// <summary>
	/// The length passes as ushort, so only arrays of up to 65535 bytes keep their true length.
	/// </summary>
	static int Send(ushort h, ushort port, params byte[] data) => Eth.ETH_Xmit(h, port, (ushort)data.Length, data);

	static ushort Monitor(ushort h) {
		Ok(Eth.Set_Rcv_Monitor_All_ETH(h, 1));
		Ok(Eth.Start_Rcv_ETH(h));
		return h;
	}

	static ushort ReadMonitor(ushort h, byte[] buffer, uint size) {
		var n = new ushort[1];
		Ok(Eth.Read_Seq_Monitor_ETH(h, buffer, size, n));
		return n[0];
	}

	static uint Word(Func<uint[], short> call) {
		var word = new uint[1];
		Ok(call(word));
		return word[0];
	}

	sealed class Received {
		/// <summary>
		/// Sized for the nummsg of 8: headers holds 44 bytes per message, which is the ETH_Headers
		/// size checked below, and n is the count that ETH_Rcv returns.
		/// </summary>
		public byte[] data = new byte[512], headers = new byte[44 * 8];
		public uint[] count = new uint[8], status = new uint[8], src = new uint[8], dst = new uint[8];
		public ulong[] tag = new ulong[8];
		public ushort[] srcPort = new ushort[8], dstPort = new ushort[8];
		public int n;
		public Received() => n = Eth.ETH_Rcv(data, 8, headers, count, tag, status, src, dst, srcPort, dstPort);
	}

	[Fact]
	public void StructsHaveTheDriversLayout() {
		Assert.Equal(new[] { 8, 20, 16, 8, 12, 44, 44, 44 }, new[] { Marshal.SizeOf<Eth.ETH_ICMPHDR>(), Marshal.SizeOf<Eth.ETH_IPHDR>(),
			Marshal.SizeOf<Eth.ETH_MACHDR>(), Marshal.SizeOf<Eth.ETH_UDPHDR>(), Marshal.SizeOf<Eth.Ethernet_FRAME>(),
			Marshal.SizeOf<Eth.ETH_Headers>(), Marshal.SizeOf<Eth.ARPpacket>(), Marshal.SizeOf<Eth.ETH_ICMP_HEADERS>() });
		// iphdr at 16 sits directly after the 16-byte MAC header, and udphdr at 36 directly after
		// the 20-byte IP header, with no padding between them.
		Assert.Equal(new[] { 30, 16, 36, 36 }, new[] { Marshal.OffsetOf<Eth.ARPpacket>("IPSrcAddr"), Marshal.OffsetOf<Eth.ETH_Headers>("iphdr"),
			Marshal.OffsetOf<Eth.ETH_Headers>("udphdr"), Marshal.OffsetOf<Eth.ETH_ICMP_HEADERS>("icmphdr") }.Select(o => (int)o));
	}

	[Fact]
	public void ModulesOpenAttachAndRelease() {
		ushort h = Open(3, MacA, IpA);
		ushort[] other = new ushort[1], attached = new ushort[1];
		Ok(Eth.Init_Channel_ETH(0, 4, 1, other));
		handles.Add(other[0]);
		Assert.NotEqual(h, other[0]);
		Ok(Eth.Attach_Module_ETH(0, 3, attached));
		Assert.Equal(h, attached[0]);

		Ok(Eth.Release_Module_ETH(h));
		Assert.NotEqual(0, Eth.Attach_Module_ETH(0, 3, attached));
		var text = new byte[64];
		Ok(Eth.Get_Error_String_ETH(Eth.Start_Xmt_ETH(h), text));
		Assert.Equal("handle not open", Encoding.ASCII.GetString(text).TrimEnd('\0'));
	}

	[Fact]
	public void SettingsReadBackWithPeek() {
		ushort h = Open(1, MacA, IpA);
		Ok(Eth.Set_Rcv_Mode_ETH(h, 1));
		Ok(Eth.Set_Rcv_Monitor_All_ETH(h, 2));
		Ok(Eth.Set_Xmt_Mode_ETH(h, 3));
		Ok(Eth.Set_Xmt_Options_ETH(h, 4));
		Ok(Eth.Set_Speed_ETH(h, 1000));
		Ok(Eth.Set_Frame_Time_ETH(h, 96));
		Ok(Eth.Set_Xmt_BusListCount_ETH(h, 5));
		// Byte offsets 0 to 36 hold the low 32 bits (0x0A01) and high 16 bits (0x0200) of MacA,
		// then the IP, then the seven settings in the order they were set.
		Assert.Equal(new uint[] { 0x0A01, 0x0200, IpA, 1, 2, 3, 4, 1000, 96, 5 }, Enumerable.Range(0, 10).Select(i => Word(w => Eth.Peek_ETH(h, (uint)i * 4, w))));
		Assert.NotEqual(0, Eth.Peek_ETH(h, 0xFFFD, new uint[1]));
	}

	[Fact]
	public void ReconstructorWritesUpToTheHighestAddress() {
		ushort h = Open(1, MacA, IpA);
		Assert.NotEqual(0, Eth.Get_Reconstructor_Quarter_Size_ETH(h, new uint[1]));
		Ok(Eth.Set_Reconstructor_Highest_Mem_ETH(h, 0x8000));
		// 0x8000 / 4 = 0x2000.
		Assert.Equal(0x2000u, Word(w => Eth.Get_Reconstructor_Quarter_Size_ETH(h, w)));
		Ok(Eth.Write_Reconstructor_Data_ETH(h, 0x7FFC, new byte[] { 1, 2, 3, 4 }, 4));
		// Bytes 1, 2, 3, 4 read back as 0x04030201, so the first byte is the low byte.
		Assert.Equal(0x04030201u, Word(w => Eth.Peek_ETH(h, 0x7FFC, w)));
		Assert.NotEqual(0, Eth.Write_Reconstructor_Data_ETH(h, 0x7FFD, new byte[] { 1, 2, 3, 4 }, 4));
	}

	[Fact]
	public void TimeTagCountsMicroseconds() {
		ushort h = Open(1, MacA, IpA);
		uint[] hi = new uint[1], lo = new uint[1];
		Ok(Eth.Get_TimeTag_ETH(h, hi, lo));
		ulong first = (ulong)hi[0] << 32 | lo[0];
		Thread.Sleep(20);
		Ok(Eth.Get_TimeTag_ETH(h, hi, lo));
		// 20 ms is 20000 microseconds; the 10-second upper bound leaves room for a slow scheduler.
		Assert.InRange(((ulong)hi[0] << 32 | lo[0]) - first, 20000UL, 10000000UL);
	}

	[Fact]
	public void QueuingPortsCarryMessagesThatMatch() {
		ushort a = Open(1, MacA, IpA), b = Open(2, MacB, IpB);
		ushort[] socket = new ushort[1], rcvSocket = new ushort[1], rcvPort = new ushort[1], other = new ushort[1];
		Ok(Eth.Create_RcvIPEmulation_ETH(b, MacA, IpB, 0, rcvSocket));
		Ok(Eth.Create_Queuing_RcvPort_ETH(b, rcvSocket[0], IpA, 1000, 2000, 64, 4, rcvPort));
		Ok(Eth.Start_Rcv_ETH(b));
		ushort port = XmtPort(a, socket);
		Ok(Eth.Create_Queuing_XmtPort_ETH(a, socket[0], 1000, 2001, 64, 4, other));

		Ok(Eth.Write_Queuing_Message_ETH(a, port, 8, new uint[] { 0x04030201, 0x08070605 }));
		Ok(Eth.Write_Queuing_Message_ETH(a, other[0], 1, new uint[] { 9 }));
		Ok(Eth.Write_Queuing_Message_ETH(a, port, 5, new uint[] { 0x0D0C0B0A, 0x0E }));
		Ok(Eth.Stop_Xmt_ETH(a));
		Assert.NotEqual(0, Eth.Write_Queuing_Message_ETH(a, port, 1, new uint[] { 1 }));

		// Three messages left a but only two arrived, because the one on other went to UDP 2001.
		Assert.Equal((3u, 2u), (Word(w => Eth.Get_Xmt_PktCount_ETH(a, w)), Word(w => Eth.Get_Rcvd_Msg_Count_ETH(b, w))));
		var rdCount = new ushort[1];
		var data = new byte[64];
		// The empty third entry checks that a drained queue reads zero bytes with status 0.
		foreach (byte[] message in new[] { new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, new byte[] { 10, 11, 12, 13, 14 }, new byte[0] }) {
			Ok(Eth.Read_Queuing_Message_ETH(b, rcvPort[0], rdCount, data));
			Assert.Equal(message, data[..rdCount[0]]);
		}
	}

	[Fact]
	public void MonitorKeepsRecordsUntilRead() {
		ushort a = Open(1, MacA, IpA), b = Monitor(Open(2, MacB, IpB));
		ushort port = XmtPort(a, new ushort[1]);
		Ok(Send(a, port, 7, 8, 9));
		Ok(Send(a, port, 6));

		var buffer = new byte[100];
		// The first record, 2 + 44 + 3 = 49 bytes, fits in 60; the second, 47 bytes, would not, so
		// it waits for the next read.
		Assert.Equal(1, ReadMonitor(b, buffer, 60));
		Assert.Equal(3, BitConverter.ToUInt16(buffer, 0));
		Assert.Equal(new byte[] { 7, 8, 9 }, buffer[46..49]);
		Assert.Equal(1, ReadMonitor(b, buffer, 100));
		Assert.Equal(6, buffer[46]);
		Ok(Eth.Stop_Rcv_ETH(b));
		Ok(Send(a, port, 5));
		// The send still succeeds, but a stopped receiver records nothing.
		Assert.Equal(0, ReadMonitor(b, buffer, 100));
	}

	[Fact]
	public void HeadersAreBuiltAndAltered() {
		ushort a = Open(1, MacA, IpA);
		ushort port = XmtPort(a, new ushort[1]);
		var header = new Eth.ETH_Headers[1];
		Ok(Eth.Get_Headers_ETH(a, port, header));
		var (mac, ip, udp) = (header[0].machdr, header[0].iphdr, header[0].udphdr);
		Assert.Equal((0x02000000u, 0x0A02u, 0x02000000u, 0x0A01), (mac.DstAddrHi, mac.DstAddrLo, mac.SrcAddrHi, mac.SrcAddrLo));
		// 92 = 20 bytes of IP header + 8 of UDP + the 64-byte payload; 72 = 8 + 64.
		Assert.Equal((IpA, IpB, 92, 1000, 2000, 72), (ip.SrcAddr, ip.DstAddr, (int)ip.IPpktLength, (int)udp.UDPSrcPort, (int)udp.UDPDstPort, (int)udp.UDPLength));
		Assert.Equal(0x668F, ip.Checksum);

		header[0].udphdr.UDPDstPort = 3000;
		Ok(Eth.Alter_Headers_ETH(a, port, header));
		Ok(Send(a, port, 1));
		// The altered header is used on the next send from this port.
		Assert.Equal(3000, new Received().dstPort[0]);
		Assert.NotEqual(0, Eth.Get_Headers_ETH(a, (ushort)(port + 1), header));
	}

	[Fact]
	public void BusListNeedsSocketsOfTheModule() {
		ushort a = Open(1, MacA, IpA);
		var socket = new ushort[1];
		XmtPort(a, socket);
		Eth.Ethernet_FRAME[] list = { new Eth.Ethernet_FRAME { Socketentry = socket[0], ipgt = 96, SlotTime = 512 }, new Eth.Ethernet_FRAME() };
		Ok(Eth.Create_Frame_ETH(a, list));
		// The first entry reads back at offsets 64, 68 and 72, and offset 76 reads 0.
		Assert.Equal(new uint[] { socket[0], 96, 512, 0 }, new uint[] { 64, 68, 72, 76 }.Select(o => Word(w => Eth.Peek_ETH(a, o, w))));
		list[0].Socketentry = 9;
		// 9 names no socket created on a.
		Assert.NotEqual(0, Eth.Create_Frame_ETH(a, list));
	}

	[Fact]
	public void ArpRequestIsAnswered() {
		ushort a = Open(1, MacA, IpA), b = Open(2, MacB, IpB);
		var packet = new Eth.ARPpacket[1];
		Ok(Eth.Send_ARP_Request_ETH(a, IpB, IpA));
		// The sender sees no request; only b does.
		Assert.Equal(0u, Word(w => Eth.Is_ARP_Request_ETH(a, w, packet)));
		Assert.Equal(1u, Word(w => Eth.Is_ARP_Request_ETH(b, w, packet)));
		Assert.Equal((1, IpA, IpB, 0x02000000u), (packet[0].OperationCode, packet[0].IPSrcAddr, packet[0].IPDstAddr, packet[0].SourceAddrHi));

		Ok(Eth.Send_ARP_Reply_ETH(b, packet));
		Assert.Equal(1u, Word(w => Eth.Is_ARP_Reply_ETH(a, w, packet)));
		Assert.Equal((2, IpB, IpA, 0x02000000u, 0x0A02), (packet[0].OperationCode, packet[0].IPSrcAddr, packet[0].IPDstAddr, packet[0].SourceAddrHi, packet[0].SourceAddrLo));
		// A reply is reported once, so a second check finds none.
		Assert.Equal(0u, Word(w => Eth.Is_ARP_Reply_ETH(a, w, packet)));
	}

	[Fact]
	public void PingIsAnsweredOnTheWire() {
		ushort a = Open(1, MacA, IpA), b = Monitor(Open(2, MacB, IpB));
		Ok(Eth.Send_PING_Request_ETH(a, 0x02000000, 0x0A02, IpB, IpA));
		var buffer = new byte[200];
		Assert.Equal(1, ReadMonitor(b, buffer, 200));
		// AsSpan(2) skips the 2-byte length that starts each monitor record.
		var request = MemoryMarshal.Read<Eth.ETH_ICMP_HEADERS>(buffer.AsSpan(2));
		Assert.Equal(8, request.icmphdr.ICMPType);

		Ok(Eth.Send_PING_Reply_ETH(b, new[] { request }, 32));
		Assert.Equal(1, ReadMonitor(b, buffer, 200));
		var reply = MemoryMarshal.Read<Eth.ETH_ICMP_HEADERS>(buffer.AsSpan(2));
		Assert.Equal((32, 0, IpB, IpA, request.icmphdr.ICMPIdentifier, request.icmphdr.ICMPSeqNumber),
			(BitConverter.ToUInt16(buffer, 0), reply.icmphdr.ICMPType, reply.iphdr.SrcAddr, reply.iphdr.DstAddr, reply.icmphdr.ICMPIdentifier, reply.icmphdr.ICMPSeqNumber));
	}

	[Fact]
	public void InjectedErrorsShowInTheStatus() {
		ushort a = Open(1, MacA, IpA);
		var socket = new ushort[1];
		ushort port = XmtPort(a, socket);
		foreach (ushort on in new ushort[] { 1, 0 }) {
			Ok(Eth.Inject_IPChecksum_PortErr_ETH(a, port, on));
			Ok(Eth.Inject_FragmentSize_PortErr_ETH(a, port, on));
			Ok(Eth.Inject_Length_SocketErr_ETH(a, socket[0], on, 7));
			Ok(Send(a, port, 1));
		}
		var r = new Received();
		Assert.Equal(new uint[] { 7, 0 }, r.status[..r.n]);
		// Byte 40 of each 44-byte header block is UDPLength, at udphdr's offset 36 plus 4; the
		// second message's is at 44 + 40.
		Assert.Equal((7, 72), (BitConverter.ToUInt16(r.headers, 40), BitConverter.ToUInt16(r.headers, 44 + 40)));
	}

	[Fact]
	public void InterruptsAreSetAndClearedByBit() {
		ushort a = Open(1, MacA, IpA), b = Monitor(Open(2, MacB, IpB));
		Ok(Send(a, XmtPort(a, new ushort[1]), 1));
		// The transmitter shows bit 1 and the monitoring receiver shows bit 2.
		Assert.Equal((1u, 2u), (Word(w => Eth.Get_Interrupt_Status_ETH(a, w)), Word(w => Eth.Get_Interrupt_Status_ETH(b, w))));
		Ok(Eth.Clear_Interrupt_Status_ETH(a, 2));
		Assert.Equal(1u, Word(w => Eth.Get_Interrupt_Status_ETH(a, w)));
		Ok(Eth.Clear_Interrupt_Status_ETH(a, 1));
		Assert.Equal(0u, Word(w => Eth.Get_Interrupt_Status_ETH(a, w)));
	}

	[Fact]
	public void ResetXmitAndRcv() {
		var h = new ushort[1];
		Ok(Eth.ETH_Reset(0, 9, h));
		handles.Add(h[0]);
		Ok(Eth.Set_IP_LocalAddr_ETH(h[0], IpA));
		Ok(Eth.ETH_Xmit(h[0], XmtPort(h[0], new ushort[1]), 4, new byte[] { 5, 6, 7, 8 }));

		// Although ETH_Rcv takes no handle, it returns the message sent here with the addresses
		// and ports set by XmtPort.
		var r = new Received();
		Assert.Equal((1, 4u, IpA, IpB, 1000, 2000, 0u), (r.n, r.count[0], r.src[0], r.dst[0], (int)r.srcPort[0], (int)r.dstPort[0], r.status[0]));
		Assert.Equal(new byte[] { 5, 6, 7, 8 }, r.data[..4]);
		// The message has been consumed, so a second read finds none.
		Assert.Equal(0, new Received().n);
	}
}
