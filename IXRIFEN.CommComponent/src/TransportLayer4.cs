/*
 * Frames service data into numbered transport blocks, sends them through an IDataLinkLayer2 link
 * and reassembles the header's reply. CommunicateWithLayer2 drives the exchange.
 * GetServiceDataBlocks splits the payload by the configured block size, and
 * PrepareServiceDataBlock adds the 0xAA 0xAA header, length, block number, checksum and last-block
 * flag. Each block is resent until the header returns a positive acknowledgement. The reply blocks
 * are then pulled one at a time with 0x55 0x55 acknowledgement frames built by
 * PrepareAcknowledgementBlock. The initialization methods swap the data link and move the
 * PortClosed forwarding onto the new link.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;

namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// Handles all operations in Transport (Layer4) - Functional Block in the IXRIFEN Communication Service Model 
    /// (Sends service data and acknowledgements to the header via Datalink(Layer2) - Functional Block)
    /// </summary>
    public class TransportLayer4 : IDisposable
    {
        /// <summary>
        /// Current link to the device. UpdateCommunicationModeOfHeader and
        /// InitializeCommunicationType replace it, and it is null when the factory returns null,
        /// which the ?. calls below tolerate.
        /// </summary>
        private IDataLinkLayer2 dataLinkLayer2;

        #region Constructors, Destructors and Dispose

        /// <summary>
        /// Constructor
        /// </summary>
        public TransportLayer4(CommunicationType communicationType = CommunicationType.USB)
        {
            // Runs before the link is created, so layer4BlockSize already holds its final value
            // before any block is built.
            ReadConfigurationData();
            dataLinkLayer2 = DataLinkFactory.CreateDataLinkInstance(communicationType);
            // With no link, PortClosed is never hooked, and later ?. calls do nothing or return
            // null.
            if (dataLinkLayer2 == null)
            {
                return;
            }
            // PortClosed events of the link are raised again from this object through
            // DataLinkLayer2_PortClosed, passing on the link's own sender and arguments.
            dataLinkLayer2.PortClosed += DataLinkLayer2_PortClosed;
        }

        /// <summary>
        /// Raised when the port is closed
        /// </summary>
        public event EventHandler PortClosed;

        /// <summary>
        /// Message of the InvalidDataException thrown when a block or reply still fails after its
        /// retries. It is also the message of the exception for an acknowledgement-shaped frame in
        /// the middle of a reply.
        /// </summary>
        private string invalidDataErrorText = "Invalid Data received.";
        public bool Disposed { get; private set; }
        public bool Connected => (dataLinkLayer2?.Connected).Value;
        /// <summary>
        /// Payload bytes per outgoing block. It is set from Constants.Block_Size before the
        /// constructor body runs, and ReadConfigurationData may then override it.
        /// </summary>
        int layer4BlockSize = Constants.Block_Size;

        /// <summary>
        /// Update Communication type of header
        /// </summary>
        /// <param name="communicationType"></param>
        public void UpdateCommunicationModeOfHeader(CommunicationType communicationType = CommunicationType.USB)
        {
            try
            {
                // Unhooked first so the old data link no longer raises PortClosed through this
                // object. The factory hands the same link back for the same kind, so the old one
                // is released only when another link replaces it.
                var oldDataLink = dataLinkLayer2;
                dataLinkLayer2.PortClosed -= DataLinkLayer2_PortClosed;
                dataLinkLayer2 = DataLinkFactory.CreateDataLinkInstance(communicationType);
                if (oldDataLink != dataLinkLayer2 && !oldDataLink.Disposed)
                {
                    oldDataLink.Dispose();
                }
                // A null link leaves this object without PortClosed forwarding until another call
                // installs a link.
                if (dataLinkLayer2 == null)
                {
                    return;
                }
                dataLinkLayer2.PortClosed += DataLinkLayer2_PortClosed;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Forwards port close event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataLinkLayer2_PortClosed(object sender, EventArgs e)
        {
            PortClosed?.Invoke(sender, e);
        }

        /// <summary>
        /// Initialize Communication Type and other important parameters.
        /// </summary>
        internal void InitializeCommunicationType(CommunicationType communicationType)
        {
            try
            {
                // Unhooks the old data link, and releases it when another link replaces it; the
                // factory hands the same link back for the same kind.
                var oldDataLink = dataLinkLayer2;
                // The null checks let this run when no link exists yet, as after a constructor
                // whose factory call returned null.
                if (oldDataLink != null)
                {
                    oldDataLink.PortClosed -= DataLinkLayer2_PortClosed;
                }
                dataLinkLayer2 = DataLinkFactory.CreateDataLinkInstance(communicationType);
                if (oldDataLink != null && oldDataLink != dataLinkLayer2 && !oldDataLink.Disposed)
                {
                    oldDataLink.Dispose();
                }
                if (dataLinkLayer2 == null)
                {
                    return;
                }
                dataLinkLayer2.PortClosed += DataLinkLayer2_PortClosed;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Initialize Communication Type and other important parameters.
        /// </summary>
        internal void Initialize(CommunicationType communicationType, int portNumber = 0, int baudRate = 9600, int timeout = 100,
            string ipAddress = null, int? usbDeviceAddress = null)
        {
            try
            {
                InitializeCommunicationType(communicationType);
                // The link chosen above receives the port, baud rate, timeout, IP address and USB
                // address. If the factory gave null, the parameters go nowhere.
                dataLinkLayer2?.Initialize(communicationType, portNumber, baudRate, timeout, ipAddress, usbDeviceAddress);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Closes and disposes the port.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                // CommunicateWithLayer2 also calls this after any failure, so a failed exchange
                // leaves the link closed. The catch clauses rethrow the exception unchanged.
                dataLinkLayer2?.CloseConnection();
            }
            catch (IOException)
            {
                throw;
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets all the available COM ports in the system.
        /// </summary>
        /// <returns>List of available COM ports</returns>
        internal string[] GetCOMPorts()
        {
            try
            {
                // Returns null rather than an empty array when there is no link.
                return dataLinkLayer2?.GetCOMPorts();
            }
            catch (Win32Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Gets all connected USB devices
        /// </summary>
        /// <returns> all USB devices Status and Address list</returns>
        internal Tuple<string, int>[] GetUSBDeviceList()
        {
            try
            {
                return dataLinkLayer2?.GetUSBDeviceList();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Segment the service data into one or more groups of Layer4 Net package
        /// according to the size of service data 
        /// </summary>
        /// <param name="serviceData"></param>
        /// <returns></returns>
        private List<byte[]> GetServiceDataBlocks(byte[] serviceData)
        {
            // An empty payload throws ArgumentException here, so every service sends at least one
            // data byte.
            int totalBlockCount = CalculateNumberOfBlocks(serviceData.Length);
            List<byte[]> serviceDataBlocks = new List<byte[]>();
            try
            {
                short blockNumber = 1;
                // With a block size of 100, a 250-byte payload gives slices at offsets 0, 100 and
                // 200, holding 100, 100 and 50 bytes and numbered 1 to 3. Only block 3 has
                // blockNumber >= totalBlockCount, so only it carries the last-block flag.
                for (int i = 0; i < serviceData.Length; i += layer4BlockSize)
                {
                    byte[] blockData = serviceData.Skip(i).Take(layer4BlockSize).ToArray();
                    serviceDataBlocks.Add(PrepareServiceDataBlock(blockNumber, (blockNumber >= totalBlockCount), blockData));
                    blockNumber++;
                }
            }
            catch (OverflowException)
            {
                throw;
            }
            catch (ArgumentNullException)
            {
                throw;
            }

            return serviceDataBlocks;
        }

        /// <summary>
        /// Calculates the Total Number of Service data blocks from the total bytes of the service data
        /// </summary>
        /// <param name="totalByteCount"></param>
        /// <returns></returns>
        private int CalculateNumberOfBlocks(int totalByteCount)
        {
            // Rounds up. With a block size of 100, 100 bytes give 1 block, 200 give 2 and 201 give
            // 3; zero or a negative count throws.
            if (totalByteCount <= 0)
            {
                throw new ArgumentException("Total bytes cannot be zero.");
            }
            else if (totalByteCount <= layer4BlockSize)
            {
                return 1;
            }
            else if (totalByteCount % layer4BlockSize == 0)
            {
                return (totalByteCount / layer4BlockSize);
            }
            else
            {
                return (totalByteCount / layer4BlockSize) + 1;
            }
        }

        /// <summary>
        /// Adds the Layer4 header bytes, length bytes, and block numbers
        /// to the data to get Service data block to send to DataLinklayer2.
        /// </summary>
        /// <param name="blockNumber"></param>
        /// <param name="isLastBlock"></param>
        /// <param name="blockData"></param>
        /// <returns></returns>
        private byte[] PrepareServiceDataBlock(short blockNumber, bool isLastBlock, byte[] blockData)
        {
            // Block layout: bytes 0-1 are 0xAA 0xAA, 2-3 the payload length, 4-5 the block number,
            // 6 the checksum, 7 the last-block flag (1 or 0), and the payload follows. Reply
            // parsing in CommunicateWithLayer2 reads the same offsets.
            List<byte> serviceDataBlock = new List<byte>();
            try
            {
                serviceDataBlock.Add(0xAA);                 //Transport header 1
                serviceDataBlock.Add(0xAA);                 //Transport header 2

                // Length and block number take two bytes each. The reversal on big-endian hosts
                // gives the same byte order on any host.
                var dataLength = BitConverter.GetBytes((short)(blockData.Length));
                var blockNum = BitConverter.GetBytes(blockNumber);
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(dataLength);//To put in Big Endian order
                    Array.Reverse(blockNum);//To put in Big Endian order
                }

                //Length to send to the header in two bytes
                serviceDataBlock.AddRange(dataLength);
                //Block number
                serviceDataBlock.AddRange(blockNum);

                // Placeholder at index 6. It is overwritten once the whole block exists, because
                // the checksum covers every other byte.
                serviceDataBlock.Add(0x00);     //LRC

                //Check whether this is the last block
                if (isLastBlock)
                {
                    serviceDataBlock.Add(0x01);     //last block
                }
                else
                {
                    serviceDataBlock.Add(0x00);     //Not the last block
                }

                serviceDataBlock.AddRange(blockData);            //Service data

                serviceDataBlock[6] = CalculateChecksum(serviceDataBlock.ToArray());           //LRC Checksum
            }
            catch (ArgumentNullException)
            {
                throw;
            }

            return serviceDataBlock.ToArray();
        }

        /// <summary>
        /// Adds every byte except index 6, modulo 256. The result is the same whether index 6 holds
        /// the placeholder or a received checksum, so a reply is checked by comparing its byte 6
        /// with this sum. Null or empty input gives 0. Example: AA AA 03 00 01 00 xx 01 01 02 03
        /// sums to 0x15F, which is stored as 0x5F.
        /// </summary>
        private byte CalculateChecksum(byte[] buffer)
        {
            if (buffer == null || buffer.Length == 0)
            {
                return 0;
            }

            byte checksum = 0;

            for (ushort i = 0; i < (buffer.Length); i++)
            {
                // the checksum byte itself is not considered for checksum calculation.
                if (i != 6)
                {
                    checksum = (byte)(checksum + buffer[i]);
                }
            }

            return checksum;
        }

        /// <summary>
        /// Prepares the acknowledgement block to the header.
        /// </summary>
        /// <param name="acknowledgementType"></param>
        /// <returns>Acknowledgement block</returns>
        private byte[] PrepareAcknowledgementBlock(AcknowledgementType acknowledgementType,
            byte[] blockNumber, int nblockNumber = 0, int checksum = 0)
        {
            // Six-byte frame: 0x55 0x55, then the two-byte acknowledgement code, then the two
            // block-number bytes of the reply block being answered.
            byte[] acknowledgementBlock = new byte[6];
            acknowledgementBlock[0] = 0x55;     //Transport header
            acknowledgementBlock[1] = 0x55;     //Transport header

            var ackType = BitConverter.GetBytes((ushort)acknowledgementType);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(ackType);//To put in Big Endian order
            }

            acknowledgementBlock[2] = ackType[0];    //Packet type
            acknowledgementBlock[3] = ackType[1];    //Packet type

            // An empty block number, as in the first frame that requests the reply, is sent as 00
            // 00. Any bytes past the first two are ignored.
            if (blockNumber.Length >= 2)
            {
                acknowledgementBlock[4] = blockNumber[0];   //2 byte block number
                acknowledgementBlock[5] = blockNumber[1];   //2 byte block number
            }
            else
            {
                acknowledgementBlock[4] = 0;   //2 byte block number
                acknowledgementBlock[5] = 0;   //2 byte block number
            }

            return acknowledgementBlock;
        }

        private void LogReqResp(byte[] dataBlock, byte[] respAck)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once; later calls return at the Disposed check. It disposes the current link unless
        /// the link reports itself disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this.Disposed)
            {
                return;
            }

            if (disposing)
            {
                if (!this.dataLinkLayer2.Disposed)
                {
                    this.dataLinkLayer2.Dispose();
                }
            }
            this.Disposed = true;
        }

        internal bool OpenConnection()
        {
            return (dataLinkLayer2?.OpenConnection()).Value;
        }

        #endregion Constructors, Destructors and Dispose

        #region Public Methods
        /// <summary>
        /// Assembles the layer4 protocol and sends data to header through transport layer 2.
        /// </summary>
        /// <param name="serviceData"></param>
        internal byte[] CommunicateWithLayer2(byte[] serviceData, bool isDelayRequired = false)
        {
            try
            {
                int attemptsLeft;
                byte[] respDataBlk;
                // The blocks are built before anything is sent, so an empty payload throws before
                // anything is written to the link.
                var servDataBlocks = GetServiceDataBlocks(serviceData);

                foreach (var dataBlock in servDataBlocks)
                {

                    // Each block gets five attempts. A positive acknowledgement resets the counter
                    // to 5, so the check after the loop passes and the next block is sent.
                    attemptsLeft = 5;
                    do
                    {
                        try
                        {
                            // A null or empty reply is retried twice within one attempt, the last
                            // time without the delay flag. A third empty reply throws a plain
                            // Exception, which the TimeoutException handler does not catch, so the
                            // exchange ends at once.
                            respDataBlk = dataLinkLayer2?.WritePortData(dataBlock, isDelayRequired);
                            if (respDataBlk == null || respDataBlk.Length == 0)
                            {
                                respDataBlk = dataLinkLayer2?.WritePortData(dataBlock, isDelayRequired);

                                if (respDataBlk == null || respDataBlk.Length == 0)
                                {
                                    respDataBlk = dataLinkLayer2?.WritePortData(dataBlock);

                                    if (respDataBlk == null || respDataBlk.Length == 0)
                                    {
                                        throw new Exception("No Data received");
                                    }
                                }
                            }

                            // Bytes 2-3 of the reply carry the acknowledgement code; for example,
                            // 0A 00 reads as 0x0A, which is PositiveAcknowledge.
                            var respByt = respDataBlk.Skip(2).Take(2).ToArray();
                            if (!BitConverter.IsLittleEndian)
                            {
                                Array.Reverse(respByt);
                            }
                            var receivedAckType = BitConverter.ToInt16(respByt, 0);


                            if (receivedAckType == (short)AcknowledgementType.PositiveAcknowledge)
                            {
                                attemptsLeft = 5;
                                break;
                            }
                            else if (receivedAckType == (short)AcknowledgementType.USBCommunicationInProgressAcknowledge)
                            {
                                // The header is busy with another connection. Retrying cannot
                                // help, so the exchange stops with a dedicated exception.
                                throw new HeaderISConnectedToAnotherInstanceViaUSBException();
                            }
                            else if (receivedAckType == (short)AcknowledgementType.EthernetCommunicationInProgressAcknowledge)
                            {
                                throw new HeaderISConnectedToAnotherInstanceViaEthernetException();
                            }
                            else
                            {
                                // Any other code, including NegativeAcknowledge, resends the same
                                // block after a 100 ms pause; five such replies use up the
                                // attempts.
                                attemptsLeft--;
                                Thread.Sleep(100);
                            }
                        }
                        catch (TimeoutException)
                        {
                            // Timeouts also use up attempts, and the fifth one rethrows the
                            // TimeoutException itself instead of an InvalidDataException.
                            attemptsLeft--;
                            if (attemptsLeft <= 0)
                            {
                                throw;
                            }
                        }
                    } while (attemptsLeft > 0);
                    if (attemptsLeft <= 0)
                    {
                        throw new InvalidDataException(invalidDataErrorText);
                    }
                }

                // Receive phase: the header's reply is pulled block by block, and each pull is an
                // acknowledgement frame for the previous block.
                attemptsLeft = 5;
                var respPackage = new byte[] { };
                short lastBlockFlag = 0;
                // Empty at first, so the first request carries block number 00 00.
                byte[] responseBlockNumber = new byte[] { };
                List<byte> responseServiceData = new List<byte>();

                AcknowledgementType ackType = AcknowledgementType.PositiveAcknowledge;

                do
                {
                    try
                    {
                        // The positive acknowledgement with no block number asks for the first
                        // reply block. After a checksum mismatch, the same call sends
                        // NegativeAcknowledge for the block just read.
                        respPackage = dataLinkLayer2?.WritePortData(PrepareAcknowledgementBlock(ackType, responseBlockNumber), isDelayRequired);
                        if (respPackage == null || respPackage.Length == 0)
                        {
                            throw new Exception("No Data received");
                        }

                        // A reply of exactly six bytes is the size of an acknowledgement and
                        // carries no data block, so it is reported as
                        // InvalidAcknowledgementException.
                        if (respPackage.Length == 6)
                        {
                            throw new InvalidAcknowledgementException();
                        }

                        // Bytes 4-5 hold the reply's block number, which is echoed in the next
                        // acknowledgement frame.
                        responseBlockNumber = respPackage.Skip(4).Take(2).ToArray();

                        if (!BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(responseBlockNumber);
                        }

                        // Byte 6 must equal the additive sum of all the other bytes. Byte 7 is the
                        // last-block flag, and bytes 8 onward are appended as reply data.
                        if ((respPackage[6]) == CalculateChecksum(respPackage))
                        {
                            ackType = AcknowledgementType.PositiveAcknowledge;

                            lastBlockFlag = Convert.ToInt16(respPackage[7]);

                            responseServiceData.AddRange(respPackage.Skip(8));
                            attemptsLeft = 5;
                            break;
                        }
                        else
                        {
                            // A bad checksum sends a negative acknowledgement for the block number
                            // just read and counts as a failed attempt.
                            ackType = AcknowledgementType.NegativeAcknowledge;
                            attemptsLeft--;
                        }
                    }
                    catch (TimeoutException)
                    {
                        attemptsLeft--;
                        if (attemptsLeft <= 0)
                        {
                            throw;
                        }
                    }
                } while (attemptsLeft > 0);

                if (attemptsLeft <= 0)
                {
                    throw new InvalidDataException(invalidDataErrorText);
                }

                // Keeps pulling until a block arrives whose flag byte 7 equals 1; any other value,
                // such as 0 or 2, asks for another block.
                while (lastBlockFlag != 1)
                {
                    byte[] chkRespPackage = new byte[] { };
                    attemptsLeft = 5;

                    do
                    {

                        try
                        {
                            chkRespPackage = dataLinkLayer2?.WritePortData(PrepareAcknowledgementBlock(ackType, responseBlockNumber), isDelayRequired);
                            if (chkRespPackage == null || chkRespPackage.Length == 0)
                            {
                                throw new Exception("No Data received");
                            }

                            responseBlockNumber = chkRespPackage.Skip(4).Take(2).ToArray();

                            // A six-byte frame that starts with 0x55 and has a nonzero byte at
                            // index 4 is an acknowledgement frame rather than data, and it aborts
                            // the exchange.
                            if (chkRespPackage.Length == 6 && chkRespPackage[0] == 0x55
                                && chkRespPackage[chkRespPackage.Length - 2] != 0 && chkRespPackage[chkRespPackage.Length - 2] != 0)
                            {
                                throw new Exception(invalidDataErrorText);
                            }

                            if (!BitConverter.IsLittleEndian)
                            {
                                Array.Reverse(responseBlockNumber);
                            }

                            if ((chkRespPackage[6]) == CalculateChecksum(chkRespPackage))
                            {
                                ackType = AcknowledgementType.PositiveAcknowledge;

                                lastBlockFlag = Convert.ToInt16(chkRespPackage[7]);

                                responseServiceData.AddRange(chkRespPackage.Skip(8));
                                attemptsLeft = 5;
                                break;
                            }
                            else
                            {
                                ackType = AcknowledgementType.NegativeAcknowledge;
                                attemptsLeft--;
                            }
                        }
                        catch (TimeoutException)
                        {
                            attemptsLeft--;
                            if (attemptsLeft <= 0)
                            {
                                throw;
                            }
                        }
                    } while (attemptsLeft > 0);

                    if (attemptsLeft <= 0)
                    {
                        throw new InvalidDataException(invalidDataErrorText);
                    }
                }

                // The final acknowledgement confirms the last reply block, and its response is not
                // read.
                dataLinkLayer2?.WritePortData(PrepareAcknowledgementBlock(ackType, responseBlockNumber), isDelayRequired);

                return responseServiceData.ToArray();
            }
            catch (Exception)
            {
                // Any failure, including the header-busy and timeout exceptions, closes the link
                // before the exception is rethrown.
                CloseConnection();
                throw;
            }
        }


        /// <summary>
        /// Reads the Layer4 block size from the Configuration file
        /// </summary>
        private void ReadConfigurationData()
        {
            try
            {
                int configuredBlockSize;
                // A missing Layer4BlockSize key gives null, which TryParse rejects. A non-numeric,
                // zero or negative value also keeps Constants.Block_Size.
                if (int.TryParse(ConfigurationManager.AppSettings["Layer4BlockSize"], out configuredBlockSize) && configuredBlockSize > 0)
                {
                    layer4BlockSize = configuredBlockSize;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
