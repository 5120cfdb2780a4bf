/*
 * A stand-in for the driver of the Ethernet test card (SydaNiaImp), which these machines lack: one
 * card per process whose modules share one loopback wire, which keeps the last WIRE_MAX frames and
 * is emptied when no module is open. A frame is 44 bytes of headers and a payload of its byte count.
 * Status bits of a frame: 1 wrong IP checksum, 2 wrong fragment field, 4 injected UDP length.
 * Interrupt bits: 1 frame sent, 2 frame taken in.
 */
#include <stdint.h>
#include <string.h>
#include <time.h>

enum { /* byte offsets of the registers in a module's memory, and of the bus list */
	REG_MAC = 0, /* 64 bits */ REG_IP = 8, REG_RCV_MODE = 12, REG_MONITOR_ALL = 16, REG_XMT_MODE = 20,
	REG_XMT_OPTIONS = 24, REG_SPEED = 28, REG_FRAME_TIME = 32, REG_BUSLIST_COUNT = 36,
	FRAME_LIST = 64, MEM_SIZE = 0x10000
};
enum { MODULES = 8, SOCKETS = 16, PORTS = 16, QUEUE = 64, WIRE_MAX = 256, MAX_PAYLOAD = 1472 };
enum { OK, E_HANDLE, E_NOMODULE, E_FULL, E_OFFSET, E_NOHIGHEST, E_HIGHEST, E_XMTSTOPPED, E_SOCKET,
	E_PORT, E_SIZE, E_STATUS };
static const char *texts[] = { "success", "handle not open", "no module open there", "no room left",
	"offset past the memory", "no highest address set", "past the highest address", "transmitter not started",
	"not a socket of the module", "not a port of the module", "too many bytes", "unknown status" };

typedef struct { uint8_t ICMPType, ICMPCode; uint16_t ICMPChecksum, ICMPIdentifier, ICMPSeqNumber; } ETH_ICMPHDR;
typedef struct {
	uint8_t version_length, typeofService; uint16_t IPpktLength, Identification, FragmentField;
	uint8_t timetoLive, protocol; uint16_t Checksum; uint32_t SrcAddr, DstAddr;
} ETH_IPHDR;
typedef struct { uint32_t DstAddrHi, DstAddrLo, SrcAddrHi; uint16_t SrcAddrLo, type; } ETH_MACHDR;
typedef struct { uint16_t UDPSrcPort, UDPDstPort, UDPLength, UDPChecksum; } ETH_UDPHDR;
typedef struct { uint32_t Socketentry, ipgt, SlotTime; } Ethernet_FRAME;
typedef struct { ETH_MACHDR machdr; ETH_IPHDR iphdr; ETH_UDPHDR udphdr; } ETH_Headers;
typedef struct { ETH_MACHDR machdr; ETH_IPHDR iphdr; ETH_ICMPHDR icmphdr; } ETH_ICMP_HEADERS;
#pragma pack(push, 1)
typedef struct {
	uint32_t DstAddrHi, DstAddrLo, SrcAddrHi; uint16_t SrcAddrLo, type, HWtype, Protocoltype;
	uint8_t HWlength, ProtocolLength; uint16_t OperationCode; uint32_t SourceAddrHi;
	uint16_t SourceAddrLo; uint32_t IPSrcAddr, DestAddrHi; uint16_t DestAddrLo; uint32_t IPDstAddr;
} ARPpacket;
#pragma pack(pop)

typedef struct { union { ETH_Headers udp; ETH_ICMP_HEADERS icmp; ARPpacket arp; } h; uint16_t len;
	uint32_t status, kept /* a bit for each module whose monitor kept it */; uint64_t tag; uint8_t data[MAX_PAYLOAD]; } Frame;
typedef struct { int used; uint64_t mac; uint32_t ip; uint16_t lenerr, length; } Socket;
/* A transmit port's headers are what it sends; a receive port's name the frames it takes. */
typedef struct { int used, rcv, sock; ETH_Headers hdr; uint16_t payload, numbufs, chkerr, fragerr;
	uint32_t q[QUEUE]; int qhead, qlen; } Port;
typedef struct {
	int used, xmt, rcv; uint16_t handle, device, module; uint64_t t0;
	uint32_t highest, rcvd, sent, intr, monseq, arpseq[2];
	Socket s[SOCKETS]; Port p[PORTS]; uint8_t mem[MEM_SIZE];
} Module;

static Module modules[MODULES];
static Frame wire[WIRE_MAX];
static uint32_t wire_seq, rcv_seq; /* the next frame's number; the next that ETH_Rcv takes */
static uint16_t next_handle;

#define ETH(name) CSharp_calvivan_Eth_##name /* the exported name of an entry point */
#define MODULE(handle) Module *m = find(handle); if (!m) return E_HANDLE
#define PORT(n, rcv) Port *p = port(m, n, rcv); if (!p) return E_PORT

static uint64_t now_us(void) {
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return (uint64_t)t.tv_sec * 1000000 + t.tv_nsec / 1000;
}

static Module *find(uint16_t handle) {
	for (Module *m = modules; m < modules + MODULES; m++)
		if (m->used && m->handle == handle) return m;
	return 0;
}

static uint32_t reg(Module *m, uint32_t offset) { uint32_t v; memcpy(&v, m->mem + offset, 4); return v; }
static uint64_t local_mac(Module *m) { uint64_t v; memcpy(&v, m->mem + REG_MAC, 8); return v; }
static Socket *sock(Module *m, uint32_t n) { return n && n <= SOCKETS && m->s[n - 1].used ? &m->s[n - 1] : 0; }
static Port *port(Module *m, uint16_t n, int rcv) { return n && n <= PORTS && m->p[n - 1].used && m->p[n - 1].rcv == rcv ? &m->p[n - 1] : 0; }
static Frame *frame_at(uint32_t seq) { return wire_seq - seq <= WIRE_MAX ? &wire[seq % WIRE_MAX] : 0; }

static uint16_t fold(uint32_t sum) {
	while (sum >> 16) sum = (sum & 0xFFFF) + (sum >> 16);
	return (uint16_t)~sum;
}

static uint16_t ip_checksum(const ETH_IPHDR *ip) {
	return fold((ip->version_length << 8 | ip->typeofService) + ip->IPpktLength + ip->Identification
		+ ip->FragmentField + (ip->timetoLive << 8 | ip->protocol) + (ip->SrcAddr >> 16)
		+ (ip->SrcAddr & 0xFFFF) + (ip->DstAddr >> 16) + (ip->DstAddr & 0xFFFF));
}

/* A MAC address is 48 bits: Hi holds the upper 32, Lo the lower 16. */
static void set_machdr(ETH_MACHDR *mac, uint32_t dstHi, uint32_t dstLo, uint64_t src, uint16_t type) {
	*mac = (ETH_MACHDR){ dstHi, dstLo, (uint32_t)(src >> 16), (uint16_t)src, type };
}

static void set_iphdr(ETH_IPHDR *ip, uint8_t protocol, uint16_t length, uint32_t src, uint32_t dst) {
	*ip = (ETH_IPHDR){ .version_length = 0x45, .IPpktLength = length, .timetoLive = 64, .protocol = protocol,
		.SrcAddr = src, .DstAddr = dst };
	ip->Checksum = ip_checksum(ip);
}

/* Puts a frame on the wire; receivers that are started take it in. data 0 sends zeros. */
static int16_t put(Module *from, const void *hdr, const void *data, uint16_t len, uint32_t status) {
	Frame *f = &wire[wire_seq % WIRE_MAX];
	memcpy(&f->h, hdr, sizeof f->h);
	if (data) memcpy(f->data, data, len); else memset(f->data, 0, len);
	f->len = len; f->status = status; f->kept = 0; f->tag = now_us() - from->t0;
	from->sent++; from->intr |= 1;
	int udp = f->h.udp.machdr.type == 0x0800 && f->h.udp.iphdr.protocol == 17;
	for (Module *m = modules; m < modules + MODULES; m++) {
		if (!m->used || !m->rcv) continue;
		if (reg(m, REG_MONITOR_ALL)) { f->kept |= 1u << (m - modules); m->intr |= 2; }
		for (Port *p = m->p; udp && p < m->p + PORTS; p++) {
			if (!p->used || !p->rcv || memcmp(&p->hdr.iphdr.SrcAddr, &f->h.udp.iphdr.SrcAddr, 8)
				|| memcmp(&p->hdr.udphdr, &f->h.udp.udphdr, 4)) continue; /* IP addresses, UDP ports */
			m->rcvd++; m->intr |= 2;
			if (p->qlen < p->numbufs) p->q[(p->qhead + p->qlen++) % QUEUE] = wire_seq;
		}
	}
	wire_seq++;
	return OK;
}

int16_t ETH(Init_Module_ETH)(uint16_t device, uint16_t moduleNum, uint16_t *Handle) {
	Module *m = modules;
	while (m < modules + MODULES && m->used) m++;
	if (m == modules + MODULES) return E_FULL;
	*m = (Module){ .used = 1, .device = device, .module = moduleNum, .t0 = now_us(),
		.monseq = wire_seq, .arpseq = { wire_seq, wire_seq } };
	Handle[0] = m->handle = next_handle = next_handle % 0xFFFF + 1;
	return OK;
}

int16_t ETH(Init_Channel_ETH)(uint16_t device_num, uint16_t inputModule_num, uint16_t moduletype, uint16_t *handle) {
	return ETH(Init_Module_ETH)(device_num, inputModule_num, handle);
}

int32_t ETH(ETH_Reset)(uint16_t device, uint16_t module, uint16_t *ethHandle) {
	return ETH(Init_Module_ETH)(device, module, ethHandle);
}

int16_t ETH(Attach_Module_ETH)(uint16_t device_num, uint16_t module_num, uint16_t *handle) {
	for (Module *m = modules; m < modules + MODULES; m++)
		if (m->used && m->device == device_num && m->module == module_num) { handle[0] = m->handle; return OK; }
	return E_NOMODULE;
}

int16_t ETH(Release_Module_ETH)(uint16_t Handle) {
	MODULE(Handle);
	m->used = 0;
	for (m = modules; m < modules + MODULES && !m->used; m++);
	if (m == modules + MODULES) wire_seq = rcv_seq = 0;
	return OK;
}

int16_t ETH(Get_Error_String_ETH)(int16_t result, char *errstr) {
	int known = result >= 0 && result <= E_STATUS;
	strcpy(errstr, texts[known ? result : E_STATUS]);
	return known ? OK : E_STATUS;
}

static int16_t set_reg(uint16_t handle, uint32_t offset, uint64_t v, int size) { MODULE(handle); memcpy(m->mem + offset, &v, size); return OK; }
#define SETTER(Name, type, offset, size) \
	int16_t ETH(Name)(uint16_t handle, type value) { return set_reg(handle, offset, value, size); }
SETTER(Set_MACC_LocalAddr_ETH, uint64_t, REG_MAC, 8)
SETTER(Set_IP_LocalAddr_ETH, uint32_t, REG_IP, 4)
SETTER(Set_Rcv_Mode_ETH, uint16_t, REG_RCV_MODE, 4)
SETTER(Set_Rcv_Monitor_All_ETH, uint16_t, REG_MONITOR_ALL, 4)
SETTER(Set_Xmt_Mode_ETH, uint16_t, REG_XMT_MODE, 4)
SETTER(Set_Xmt_Options_ETH, uint16_t, REG_XMT_OPTIONS, 4)
SETTER(Set_Speed_ETH, uint32_t, REG_SPEED, 4)
SETTER(Set_Frame_Time_ETH, uint32_t, REG_FRAME_TIME, 4)
SETTER(Set_Xmt_BusListCount_ETH, uint32_t, REG_BUSLIST_COUNT, 4)

int16_t ETH(Peek_ETH)(uint16_t handle, uint32_t offset, uint32_t *data) {
	MODULE(handle);
	if (offset > MEM_SIZE - 4) return E_OFFSET;
	data[0] = reg(m, offset);
	return OK;
}

int16_t ETH(Set_Reconstructor_Highest_Mem_ETH)(uint16_t handle, uint32_t offset) {
	MODULE(handle);
	if (offset > MEM_SIZE) return E_OFFSET;
	m->highest = offset;
	return OK;
}

int16_t ETH(Get_Reconstructor_Quarter_Size_ETH)(uint16_t handle, uint32_t *quarter) {
	MODULE(handle);
	if (!m->highest) return E_NOHIGHEST;
	quarter[0] = m->highest / 4;
	return OK;
}

int16_t ETH(Write_Reconstructor_Data_ETH)(uint16_t handle, uint32_t offset, uint8_t *data, uint32_t chars2copy) {
	MODULE(handle);
	if (offset > m->highest || chars2copy > m->highest - offset) return E_HIGHEST;
	memcpy(m->mem + offset, data, chars2copy);
	return OK;
}

int16_t ETH(Get_TimeTag_ETH)(uint16_t handle, uint32_t *highttag, uint32_t *lottag) {
	MODULE(handle);
	uint64_t t = now_us() - m->t0;
	highttag[0] = (uint32_t)(t >> 32); lottag[0] = (uint32_t)t;
	return OK;
}

static int16_t set_running(uint16_t handle, int xmt, int on) { MODULE(handle); *(xmt ? &m->xmt : &m->rcv) = on; return OK; }
int16_t ETH(Start_Xmt_ETH)(uint16_t Handle) { return set_running(Handle, 1, 1); }
int16_t ETH(Stop_Xmt_ETH)(uint16_t Handle) { return set_running(Handle, 1, 0); }
int16_t ETH(Start_Rcv_ETH)(uint16_t Handle) { return set_running(Handle, 0, 1); }
int16_t ETH(Stop_Rcv_ETH)(uint16_t Handle) { return set_running(Handle, 0, 0); }

/* A socket holds the destination of what it sends or receives. */
int16_t ETH(Create_XmtSocket_ETH)(uint16_t handle, uint64_t MACdstAddr, uint32_t IPdstAddr, uint16_t Lmax, uint16_t *socketHandle) {
	MODULE(handle);
	int i = 0;
	while (i < SOCKETS && m->s[i].used) i++;
	if (i == SOCKETS) return E_FULL;
	m->s[i] = (Socket){ .used = 1, .mac = MACdstAddr, .ip = IPdstAddr };
	socketHandle[0] = (uint16_t)(i + 1);
	return OK;
}

int16_t ETH(Create_RcvIPEmulation_ETH)(uint16_t RcvHandle, uint64_t MACsrcAddr, uint32_t IPdstAddr, uint16_t Socketoptions, uint16_t *socketHandle) {
	return ETH(Create_XmtSocket_ETH)(RcvHandle, 0, IPdstAddr, 0, socketHandle);
}

/* A port's headers carry the socket's addresses, and the module's (transmit) or srcIP (receive). */
static int16_t create_port(uint16_t handle, uint16_t socketHandle, int rcv, uint32_t srcIP, uint16_t UdpSrc,
	uint16_t UdpDst, uint16_t payloadSize, uint16_t numbufs, uint16_t *portOut) {
	MODULE(handle);
	Socket *s = sock(m, socketHandle);
	if (!s) return E_SOCKET;
	if (payloadSize > MAX_PAYLOAD) return E_SIZE;
	int i = 0;
	while (i < PORTS && m->p[i].used) i++;
	if (i == PORTS) return E_FULL;
	Port *p = &m->p[i];
	*p = (Port){ .used = 1, .rcv = rcv, .sock = socketHandle - 1, .payload = payloadSize,
		.numbufs = numbufs < QUEUE ? numbufs : QUEUE };
	set_machdr(&p->hdr.machdr, (uint32_t)(s->mac >> 16), (uint16_t)s->mac, local_mac(m), 0x0800);
	set_iphdr(&p->hdr.iphdr, 17, 28 + payloadSize, rcv ? srcIP : reg(m, REG_IP), s->ip);
	p->hdr.udphdr = (ETH_UDPHDR){ UdpSrc, UdpDst, (uint16_t)(8 + payloadSize), 0 };
	portOut[0] = (uint16_t)(i + 1);
	return OK;
}

int16_t ETH(Create_Queuing_XmtPort_ETH)(uint16_t XmtHandle, uint16_t socketHandle, uint16_t UdpSrc, uint16_t UdpDst, uint16_t payloadSize, uint16_t numbufs, uint16_t *xmtport) {
	return create_port(XmtHandle, socketHandle, 0, 0, UdpSrc, UdpDst, payloadSize, numbufs, xmtport);
}

int16_t ETH(Create_Queuing_RcvPort_ETH)(uint16_t RcvHandle, uint16_t socketHandle, uint32_t IPsrcAddr, uint16_t UdpSrc, uint16_t UdpDst, uint16_t payloadSize, uint16_t numbufs, uint16_t *rcvport) {
	return create_port(RcvHandle, socketHandle, 1, IPsrcAddr, UdpSrc, UdpDst, payloadSize, numbufs, rcvport);
}

/* Sends one frame with the port's headers and the errors injected into the port and its socket. */
int16_t ETH(Write_Queuing_Message_ETH)(uint16_t Handle, uint16_t xmtPort, uint16_t bufsize, uint32_t *xmtdata) {
	MODULE(Handle); PORT(xmtPort, 0);
	if (!m->xmt) return E_XMTSTOPPED;
	if (bufsize > p->payload) return E_SIZE;
	ETH_Headers h = p->hdr;
	uint32_t status = 0;
	if (m->s[p->sock].lenerr) { h.udphdr.UDPLength = m->s[p->sock].length; status |= 4; }
	if (p->fragerr) { h.iphdr.FragmentField ^= 0x1FFF; h.iphdr.Checksum = ip_checksum(&h.iphdr); status |= 2; }
	if (p->chkerr) { h.iphdr.Checksum ^= 0xFFFF; status |= 1; }
	return put(m, &h, xmtdata, bufsize, status);
}

int32_t ETH(ETH_Xmit)(int32_t ethHandle, uint16_t xmtPort, uint16_t bufsize, uint8_t *ethBuffer) {
	return ETH(Write_Queuing_Message_ETH)((uint16_t)ethHandle, xmtPort, bufsize, (uint32_t *)ethBuffer);
}

int16_t ETH(Get_Headers_ETH)(uint16_t handle, uint16_t xmtPortin, ETH_Headers *header) {
	MODULE(handle); PORT(xmtPortin, 0);
	header[0] = p->hdr;
	return OK;
}

int16_t ETH(Alter_Headers_ETH)(uint16_t handle, uint16_t xmtPortin, ETH_Headers *header) {
	MODULE(handle); PORT(xmtPortin, 0);
	p->hdr = header[0];
	return OK;
}

static int16_t inject(uint16_t handle, uint16_t xmtPortin, int checksum, uint16_t errType) {
	MODULE(handle); PORT(xmtPortin, 0);
	*(checksum ? &p->chkerr : &p->fragerr) = errType;
	return OK;
}

int16_t ETH(Inject_IPChecksum_PortErr_ETH)(uint16_t handle, uint16_t xmtPortin, uint16_t errType) {
	return inject(handle, xmtPortin, 1, errType);
}

int16_t ETH(Inject_FragmentSize_PortErr_ETH)(uint16_t handle, uint16_t xmtPortin, uint16_t errType) {
	return inject(handle, xmtPortin, 0, errType);
}

int16_t ETH(Inject_Length_SocketErr_ETH)(uint16_t handle, uint16_t sockethandle, uint16_t errType, uint16_t length) {
	MODULE(handle);
	Socket *s = sock(m, sockethandle);
	if (!s) return E_SOCKET;
	s->lenerr = errType; s->length = length;
	return OK;
}

int16_t ETH(Get_Xmt_PktCount_ETH)(uint16_t handle, uint32_t *count) { MODULE(handle); count[0] = m->sent; return OK; }
int16_t ETH(Get_Rcvd_Msg_Count_ETH)(uint16_t handle, uint32_t *msgcount) { MODULE(handle); msgcount[0] = m->rcvd; return OK; }
int16_t ETH(Get_Interrupt_Status_ETH)(uint16_t handle, uint32_t *status) { MODULE(handle); status[0] = m->intr; return OK; }
int16_t ETH(Clear_Interrupt_Status_ETH)(uint16_t handle, uint32_t status) { MODULE(handle); m->intr &= ~status; return OK; }

int16_t ETH(Read_Queuing_Message_ETH)(uint16_t Handle, uint16_t rcvPort, uint16_t *rdCount, uint8_t *data) {
	MODULE(Handle); PORT(rcvPort, 1);
	Frame *f = 0;
	for (; !f && p->qlen; p->qlen--, p->qhead = (p->qhead + 1) % QUEUE) f = frame_at(p->q[p->qhead]);
	rdCount[0] = f ? (f->len < p->payload ? f->len : p->payload) : 0;
	if (f) memcpy(data, f->data, rdCount[0]);
	return OK;
}

int16_t ETH(Read_Seq_Monitor_ETH)(uint16_t RcvHandle, uint8_t *buffer, uint32_t buffSize, uint16_t *nummsgs) {
	MODULE(RcvHandle);
	nummsgs[0] = 0;
	for (uint32_t used = 0; m->monseq != wire_seq; m->monseq++) {
		Frame *f = frame_at(m->monseq);
		if (!f || !(f->kept >> (m - modules) & 1)) continue;
		if (used + 46 + f->len > buffSize) break;
		memcpy(buffer + used, &f->len, 2); memcpy(buffer + used + 2, &f->h, 44); memcpy(buffer + used + 46, f->data, f->len);
		used += 46 + f->len;
		nummsgs[0]++;
	}
	return OK;
}

int32_t ETH(ETH_Rcv)(uint8_t *rcvdata, uint16_t nummsg, uint8_t *ethBuffer, uint32_t *numCharsRcved, uint64_t *timeTag,
	uint32_t *status, uint32_t *srcAddr, uint32_t *dstAddr, uint16_t *srcPort, uint16_t *dstPort) {
	int n = 0;
	if (wire_seq - rcv_seq > WIRE_MAX) rcv_seq = wire_seq - WIRE_MAX;
	for (; n < nummsg && rcv_seq != wire_seq; n++, rcv_seq++) {
		Frame *f = &wire[rcv_seq % WIRE_MAX];
		memcpy(rcvdata, f->data, f->len);
		rcvdata += f->len;
		memcpy(ethBuffer + n * sizeof f->h, &f->h, sizeof f->h);
		numCharsRcved[n] = f->len; timeTag[n] = f->tag; status[n] = f->status;
		srcAddr[n] = f->h.udp.iphdr.SrcAddr; dstAddr[n] = f->h.udp.iphdr.DstAddr;
		srcPort[n] = f->h.udp.udphdr.UDPSrcPort; dstPort[n] = f->h.udp.udphdr.UDPDstPort;
	}
	return n;
}

int16_t ETH(Create_Frame_ETH)(uint16_t handle, Ethernet_FRAME *BusList) {
	MODULE(handle);
	uint32_t n = 0;
	for (; BusList[n].Socketentry; n++) {
		if (!sock(m, BusList[n].Socketentry)) return E_SOCKET;
		if (FRAME_LIST + (n + 2) * sizeof *BusList > MEM_SIZE) return E_SIZE;
	}
	memcpy(m->mem + FRAME_LIST, BusList, (n + 1) * sizeof *BusList);
	return OK;
}

/* An ARP request goes to every module; a reply goes to the MAC address that asked. */
static int16_t put_arp(Module *m, uint16_t op, uint32_t dstHi, uint32_t dstLo, uint32_t srcIP, uint32_t dstIP) {
	uint64_t mac = local_mac(m);
	uint32_t hi = (uint32_t)(mac >> 16);
	uint16_t lo = (uint16_t)mac;
	ARPpacket a = { op == 1 ? 0xFFFFFFFF : dstHi, op == 1 ? 0xFFFF : dstLo, hi, lo, 0x0806, 1, 0x0800, 6, 4, op,
		hi, lo, srcIP, dstHi, (uint16_t)dstLo, dstIP };
	return put(m, &a, 0, 0, 0);
}

int16_t ETH(Send_ARP_Request_ETH)(uint16_t handle, uint32_t destIPaddr, uint32_t srcIPaddr) {
	MODULE(handle);
	return put_arp(m, 1, 0, 0, srcIPaddr, destIPaddr);
}

int16_t ETH(Send_ARP_Reply_ETH)(uint16_t handle, ARPpacket *pArpRequest) {
	MODULE(handle);
	return put_arp(m, 2, pArpRequest->SourceAddrHi, pArpRequest->SourceAddrLo, pArpRequest->IPDstAddr, pArpRequest->IPSrcAddr);
}

/* Takes the next ARP packet of the operation that asks for the module's local IP address. */
static int16_t take_arp(uint16_t handle, uint16_t op, uint32_t *replyReceived, ARPpacket *packet) {
	MODULE(handle);
	replyReceived[0] = 0;
	for (uint32_t *seq = &m->arpseq[op - 1]; *seq != wire_seq && !replyReceived[0]; ) {
		Frame *f = frame_at((*seq)++);
		if (f && f->h.arp.type == 0x0806 && f->h.arp.OperationCode == op && f->h.arp.IPDstAddr == reg(m, REG_IP)) {
			packet[0] = f->h.arp; replyReceived[0] = 1;
		}
	}
	return OK;
}

int16_t ETH(Is_ARP_Request_ETH)(uint16_t handle, uint32_t *replyReceived, ARPpacket *pArpRequest) {
	return take_arp(handle, 1, replyReceived, pArpRequest);
}

int16_t ETH(Is_ARP_Reply_ETH)(uint16_t handle, uint32_t *replyReceived, ARPpacket *pArpRequest) {
	return take_arp(handle, 2, replyReceived, pArpRequest);
}

static int16_t put_icmp(Module *m, uint8_t type, uint32_t dstHi, uint32_t dstLo, uint32_t srcIP, uint32_t dstIP,
	uint16_t id, uint16_t seq, uint16_t len) {
	ETH_ICMP_HEADERS h;
	set_machdr(&h.machdr, dstHi, dstLo, local_mac(m), 0x0800);
	set_iphdr(&h.iphdr, 1, 28 + len, srcIP, dstIP);
	h.icmphdr = (ETH_ICMPHDR){ type, 0, fold((type << 8) + id + seq), id, seq };
	return put(m, &h, 0, len, 0);
}

int16_t ETH(Send_PING_Request_ETH)(uint16_t handle, uint32_t MACdestinationHi, uint32_t MACdestinationLo, uint32_t IPDestination, uint32_t IPSource) {
	MODULE(handle);
	return put_icmp(m, 8, MACdestinationHi, MACdestinationLo, IPSource, IPDestination, m->handle, (uint16_t)m->sent, 0);
}

int16_t ETH(Send_PING_Reply_ETH)(uint16_t handle, ETH_ICMP_HEADERS *pPINGrequest, uint32_t charsize) {
	MODULE(handle);
	if (charsize > MAX_PAYLOAD) return E_SIZE;
	ETH_ICMP_HEADERS *r = pPINGrequest;
	return put_icmp(m, 0, r->machdr.SrcAddrHi, r->machdr.SrcAddrLo, r->iphdr.DstAddr, r->iphdr.SrcAddr,
		r->icmphdr.ICMPIdentifier, r->icmphdr.ICMPSeqNumber, (uint16_t)charsize);
}
