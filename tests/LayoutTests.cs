using System.Runtime.InteropServices;
using calvivan;
using Xunit;

public class LayoutTests {
	[Fact]
	public void StructsHaveTheDriversLayout() {
		Assert.Equal(8, Marshal.SizeOf<Eth.ETH_ICMPHDR>());
		Assert.Equal(20, Marshal.SizeOf<Eth.ETH_IPHDR>());
		Assert.Equal(16, Marshal.SizeOf<Eth.ETH_MACHDR>());
		Assert.Equal(8, Marshal.SizeOf<Eth.ETH_UDPHDR>());
		Assert.Equal(12, Marshal.SizeOf<Eth.Ethernet_FRAME>());
		Assert.Equal(44, Marshal.SizeOf<Eth.ETH_Headers>());
		Assert.Equal(44, Marshal.SizeOf<Eth.ARPpacket>());
		Assert.Equal(44, Marshal.SizeOf<Eth.ETH_ICMP_HEADERS>());
		Assert.Equal(30, (int)Marshal.OffsetOf<Eth.ARPpacket>("IPSrcAddr"));
		Assert.Equal(16, (int)Marshal.OffsetOf<Eth.ETH_Headers>("iphdr"));
		Assert.Equal(36, (int)Marshal.OffsetOf<Eth.ETH_Headers>("udphdr"));
		Assert.Equal(36, (int)Marshal.OffsetOf<Eth.ETH_ICMP_HEADERS>("icmphdr"));
	}
}
