namespace postit.network
{
    /// <summary>
    /// Identity of the used fieldbus/network system in the device.<br/>
    /// </summary>
    public enum NetworkType : ushort
    {
        /// <summary>
        ///                                                            (0x0000)
        /// </summary>
        Reserved = 0x0000,

        /// <summary>
        /// Profibus-DPV0                                              (0x0001)
        /// </summary>
        ProfibusDPV0 = 0x0001,

        /// <summary>
        /// Profibus-FMS                                               (0x0002)
        /// </summary>
        ProfibusFMS = 0x0002,

        /// <summary>
        /// Profibus-Combi (Slave)                                     (0x0003)
        /// </summary>
        ProfibusCombiSlave = 0x0003,

        /// <summary>
        /// Profibus-PA for intrinsic safe applications in process automation (0x0004)
        /// </summary>
        ProfibusForIntrinsicApplicationsInProcessAutomation = 0x0004,

        /// <summary>
        /// Profibus-DPV1                                              (0x0005)
        /// </summary>
        ProfibusDPV1 = 0x0005,

        /// <summary>
        /// MPI                                                        (0x0006)
        /// </summary>
        MPI = 0x0006,

        /// <summary>
        /// Interbus                                        (0x0010)
        /// </summary>
        InterBus = 0x0010,

        /// <summary>
        /// Interbus 2Mbps                                  (0x0011)
        /// </summary>
        InterBus2Mbps = 0x0011,

        /// <summary>
        /// LON-Works                                       (0x0015)
        /// </summary>
        LonWorks = 0x0015,

        /// <summary>
        /// CANopen                                         (0x0020)
        /// </summary>
        CANopen = 0x0020,

        /// <summary>
        /// Generic CAN                                     (0x0021)
        /// </summary>
        GenericCAN = 0x0021,

        /// <summary>
        /// DeviceNet                                       (0x0025)
        /// </summary>
        DeviceNet = 0x0025,

        /// <summary>
        /// SDS/Honeywell                                   (0x0030)
        /// </summary>
        SdsHoneywell = 0x0030,

        /// <summary>
        /// FIPIO                                           (0x0035)
        /// </summary>
        FIPIO = 0x0035,

        /// <summary>
        /// Modbus Plus                                     (0x0040)
        /// </summary>
        ModbusPlus = 0x0040,

        /// <summary>
        /// Modbus-RTU                                      (0x0045)
        /// </summary>
        ModbusRTU = 0x0045,

        /// <summary>
        /// Sattbus                                         (0x0050)
        /// </summary>
        Sattbus = 0x0050,

        /// <summary>
        /// Remote I/O                                      (0x0055)
        /// </summary>
        RemoteIO = 0x0055,

        /// <summary>
        /// PNET                                            (0x0060)
        /// </summary>
        PNET = 0x0060,

        /// <summary>
        /// ControlNet                                      (0x0065)
        /// </summary>
        ControlNet = 0x0065,

        /// <summary>
        /// Fieldbus Foundation                             (0x0070)
        /// </summary>
        FieldbusFoundation = 0x0070,

        /// <summary>
        /// Modbus-Tcp                                      (0x0080)
        /// </summary>
        ModbusTcp = 0x0080,

        /// <summary>
        /// Ethernet/IP + DLR and/or 2ports                 (0x0081)
        /// </summary>
        EthernetIDA = 0x0081,

        /// <summary>
        /// Modbus-Tcp Web enabled                          (0x0082)
        /// </summary>
        ModbusTcpWeb = 0x0082,

        /// <summary>
        /// EtherNet/IP + Modbus-TCP I&T                    (0x0083)
        /// </summary>
        EtherNetIpModbusTcpIt = 0x0083,

        /// <summary>
        /// PROFINET IO                                     (0x0084)
        /// </summary>
        ProfinetIO = 0x0084,

        /// <summary>
        /// EtherNet/IP                                     (0x0085)
        /// </summary>
        EtherNetIP = 0x0085,

        /// <summary>
        /// FL-Net (JEMA)                                   (0x0086)
        /// </summary>
        FLNET = 0x0086,

        /// <summary>
        /// EtherCAT                                        (0x0087)
        /// </summary>
        EtherCAT = 0x0087,

        /// <summary>
        /// POWERLINK                                       (0x0088)
        /// </summary>
        POWERLINK = 0x0088,

        /// <summary>
        /// PROFINET IRT                                    (0x0089)
        /// </summary>
        ProfinetIRT = 0x0089,

        /// <summary>
        /// CC-Link                                         (0x0090)
        /// </summary>
        CCLink = 0x0090,

        /// <summary>
        /// AS-Interface                                    (0x0091)
        /// </summary>
        ASInterface = 0x0091,

        /// <summary>
        /// Modbus-TCP 2-port 10Mbit                        (0x0092)
        /// </summary>
        ModbusTcp2port10Mbit = 0x0092,

        /// <summary>
        /// Modbus-TCP I&T 2-port                           (0x0093)
        /// </summary>
        ModbusTcpIt2port = 0x0093,

        /// <summary>
        /// EtherNet/IP + Modbus-TCP I&T 2-port             (0x0094)
        /// </summary>
        EtherNetIpModbusTcpIt2port = 0x0094,

        /// <summary>
        /// CompoNet                                        (0x0095)
        /// </summary>
        CompoNet = 0x0095,

        /// <summary>
        /// Profinet IO 2-port                              (0x0096)
        /// </summary>
        ProfinetIO2port = 0x0096,

        /// <summary>
        /// SERCOS II                                       (0x0097)
        /// </summary>
        SercosII = 0x0097,

        /// <summary>
        /// SERCOS III                                      (0x0098)
        /// </summary>
        SercosIII = 0x0098,

        /// <summary>
        /// BACnet MS/TP                                    (0x0099)
        /// </summary>
        BACnetMSTP = 0x0099,

        /// <summary>
        /// BACnet/IP                                       (0x009A)
        /// </summary>
        BACnetIP = 0x009A,

        /// <summary>
        /// EtherNet/IP with beacon based DLR (embedded switch) 2-port (0x009B)
        /// </summary>
        EtherNetIpBeaconBased2port = 0x009B,

        /// <summary>
        /// EtherNet/IP without DLR (embedded switch) 2-port (0x009C)
        /// </summary>
        EtherNetIp2port = 0x009C,

        /// <summary>
        /// PROFINET IRT with fiber optic support           (0x009D)
        /// </summary>
        ProfinetIrtFiberOptic = 0x009D,

        /// <summary>
        /// CC-Link IE Field Network                        (0x009E)
        /// </summary>
        CCLinkIeFieldNetwork = 0x009E,

        /// <summary>
        /// POWERLINK 2-port                                (0x009F)
        /// </summary>
        POWERLINK2port = 0x009F,

        /// <summary>
        /// PROFINET IRT Motion Control                     (0x00A0)
        /// </summary>
        ProfinetIrtMC = 0x00A0,

        /// <summary>
        /// PROFIsafe for PROFINET                          (0x00A1)
        /// </summary>
        ProfisafeForProfinet = 0x00A1,

        /// <summary>
        /// TCP/IP VSE                                      (0x00A2)
        /// </summary>
        TcpIpVse = 0x00A2,

        /// <summary>
        /// Common Ethernet 2 Port                          (0x00A3)
        /// </summary>
        CommonEthernet2Port = 0x00A3,

        /// <summary>
        /// ABCC-M40 Verification Tool                      (0x00A4)
        /// </summary>
        AbccVerificationTool = 0x00A4,

        /// <summary>
        /// CIP Safety on EtherNet/IP                       (0x00A5)
        /// </summary>
        CipSafetyOnEtherNetIP = 0x00A5,

        /// <summary>
        /// Functional Safety over EtherCAT                 (0x00A6)
        /// </summary>
        FunctionalSafetyOverEtherCAT = 0x00A6,

        /// <summary>
        /// Ethernet                                        (0x00A7)
        /// </summary>
        Ethernet = 0x00A7,

        /// <summary>
        /// Ethernet/IP VIP                                 (0x0200)
        /// </summary>
        EthernetVIP = 0x0200
    }
}
