/*
 * Uploads receiver-in-ear data for each hearing instrument side to the cloud and remembers what
 * was last sent, so unchanged data is not sent again. A network that becomes available, or a
 * change in cloud availability, tries both sides; a side becoming Connected, or new RIE data,
 * tries only that side. For each side, a sending flag stops uploads from overlapping, and a
 * pending flag records a request that arrived during a send. After a successful send or a detached
 * receiver, a pending request starts another run. The stored last-sent values are cleared when the
 * hearing system configuration becomes None.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using MvvmCross;
using CyveZo.App.Cloud;
using CyveZo.XPlatform.Helpers;
using CyveZo.XPlatform.Logging;
using ILogger = CyveZo.App.Common.Logging.ILogger;
using Persistence;
using CyveZo.App.Model;
using CyveZo.XPlatform.HardwareExtensions;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Cloud.Extensions;

namespace Gandalf.ReceiverInEar
{
    public class RieCloudUpdater
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RieCloudUpdater>();

        public RieCloudUpdater(ICloudManager cloudManager, IPersistenceManager persistenceManager, IReceiverInEarManager receiverInEarManager, IHearingModel hearingModel, INetworkMonitor networkMonitor)
        {
            _cloudManager = cloudManager ?? throw new ArgumentNullException(nameof(cloudManager));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _receiverInEarManager = receiverInEarManager ?? throw new ArgumentNullException(nameof(receiverInEarManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _networkMonitor = networkMonitor ?? throw new ArgumentNullException(nameof(networkMonitor));

            // Attach reads CurrentHearingSystem and its Left and Right instruments, so these must
            // be non-null when the updater is constructed.
            Attach();
        }

        ~RieCloudUpdater()
        {
            Detach();
        }

        private void Attach()
        {
            _hearingModel.CurrentHearingSystem.HearingSystemConfigurationChanged += OnHearingSystemConfigurationChanged;
            _hearingModel.CurrentHearingSystem.Left.PropertyChanged += HILeft_PropertyChanged;
            _hearingModel.CurrentHearingSystem.Right.PropertyChanged += HIRight_PropertyChanged;
            _cloudManager.Consent.CloudAvailabilityChanged += Consent_CloudAvailabilityChanged;
            _receiverInEarManager.RieDataChanged += RieDataChanged;
            _networkMonitor.StatusChanged += NetworkMonitor_StatusChanged;
        }

        private void Detach()
        {
            _hearingModel.CurrentHearingSystem.HearingSystemConfigurationChanged -= OnHearingSystemConfigurationChanged;
            _hearingModel.CurrentHearingSystem.Left.PropertyChanged -= HILeft_PropertyChanged;
            _hearingModel.CurrentHearingSystem.Right.PropertyChanged -= HIRight_PropertyChanged;
            _cloudManager.Consent.CloudAvailabilityChanged -= Consent_CloudAvailabilityChanged;
            _receiverInEarManager.RieDataChanged -= RieDataChanged;
            _networkMonitor.StatusChanged -= NetworkMonitor_StatusChanged;
        }

        private void NetworkMonitor_StatusChanged(object sender, EventArgs e)
        {
            // Only a change to an available network uploads both sides; losing the network does
            // nothing.
            if (_networkMonitor.IsNetworkAvailable)
            {
                UpdateCloudAsync();
            }
        }

        private void Consent_CloudAvailabilityChanged(object sender, EventArgs e)
        {
            UpdateCloudAsync();
        }

        private void HILeft_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_hearingModel.CurrentHearingSystem.Left.State))
            {
                StatePropertyChanged(_hearingModel.CurrentHearingSystem.Left);
            }
        }

        private void HIRight_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_hearingModel.CurrentHearingSystem.Right.State))
            {
                StatePropertyChanged(_hearingModel.CurrentHearingSystem.Right);
            }
        }

        private void StatePropertyChanged(IHearingInstrument hearingInstrument)
        {
            // Only a change to Connected starts an upload; UpdateCloudAsync would exit anyway for
            // a side that is not connected.
            if (hearingInstrument.State == HearingInstrumentState.Connected)
            {
                UpdateCloudAsync(hearingInstrument);
            }
        }

        private async void RieDataChanged(object sender, RieDataChangedEventArgs e)
        {
            await UpdateCloudAsync(e.HearingInstrument);
        }

        /// <summary>
        /// The sides are processed one after the other, left then right, and each passes the same
        /// per-side checks.
        /// </summary>
        private async Task UpdateCloudAsync()
        {
            await UpdateCloudAsync(_receiverInEarManager.HiLeft);
            await UpdateCloudAsync(_receiverInEarManager.HiRight);
        }

        private async Task UpdateCloudAsync(IHearingInstrument hearingInstrument)
        {
            // Instruments without receiver-in-ear support are skipped before any flag is touched,
            // so their flags stay as they are.
            if (!hearingInstrument.IsReceiverInEarSupported)
            {
                return;    
            }

            logger.Debug("UpdateCloudAsync: {0}", hearingInstrument.Side);
            // A call that arrives while this side is uploading only marks the side pending and
            // returns; the running call checks that mark when it finishes.
            if (GetIsSending(hearingInstrument.Side))
            {
                SetIsPending(hearingInstrument.Side, true);
                logger.Debug("UpdateCloudAsync: {0}, {1}, {2}", hearingInstrument.Side, "Exited", "Is sending");
                return;
            }

            // Sending is set and pending cleared before the checks below, so each early exit has
            // to reset sending itself, as the next two branches do.
            SetIsSending(hearingInstrument.Side, true);
            SetIsPending(hearingInstrument.Side, false);

            if (hearingInstrument.State != HearingInstrumentState.Connected)
            {
                SetIsSending(hearingInstrument.Side, false);
                logger.Debug("UpdateCloudAsync: {0}, {1}, {2}", hearingInstrument.Side, "Exited", "Not connected");
                return;
            }

            // Compares the hex text of the current bytes with the value stored for this side.
            // After ClearPersistedValues the stored value is empty, so non-empty data no longer
            // equals it and is sent again.
            if (EqualsLastSentRieStatus(hearingInstrument))
            {
                SetIsSending(hearingInstrument.Side, false);
                logger.Debug("UpdateCloudAsync: {0}, {1}, {2}", hearingInstrument.Side, "Exited", "No change");
                return;
            }

            var isSentSuccesfully = false;
            // The hex text is computed before parsing so that it can be stored as the last-sent
            // value once the upload succeeds.
            var dataAsHexString = DataToHexString(hearingInstrument.ReceiverInEar);
            try
            {
                var parseData = ReceiverDataParser.Parse(hearingInstrument.ReceiverInEar);
                // No current receiver data means the receiver is detached: nothing is uploaded,
                // and the stored value stays as it was.
                if (parseData.CurrentReceiverData == null)
                {
                    logger.Debug("UpdateCloudAsync: {0}, {1}", hearingInstrument.Side, "Receiver is not attached => will not update cloud");
                }
                else
                {
                    logger.Debug("UpdateCloudAsync: {0}, {1}", hearingInstrument.Side, "Receiver is attached => will update cloud");
                    try
                    {
                        // Only a true result from the transducer service updates the stored value;
                        // an exception here is logged and leaves isSentSuccesfully false.
                        isSentSuccesfully = await _cloudManager.Transducer.SaveTransducerDetailsAsync(parseData, hearingInstrument.ToHIDataModel());
                        if (isSentSuccesfully)
                        {
                            _persistenceManager.SetLastSentRieStatus(hearingInstrument.Side, dataAsHexString);
                        }
                    }
                    catch(Exception e)
                    {
                        logger.Error(e, "Exception thrown in SaveTransducerDetailsAsync.");
                    }
                }

                logger.Debug("UpdateCloudAsync: {0}, isSentSuccesfully={1}", hearingInstrument.Side, isSentSuccesfully);

                // Only reset this if we actually removed the receiver or if the send was successfull.
                if (isSentSuccesfully || parseData.CurrentReceiverData == null)
                {
                    // If another request arrived during the upload, the flags are reset and a new
                    // run starts at once for this side to pick up data that changed meanwhile;
                    // that run is not awaited.
                    if (GetIsPending(hearingInstrument.Side))
                    {
                        SetIsPending(hearingInstrument.Side, false);
                        SetIsSending(hearingInstrument.Side, false);

                        logger.Debug("UpdateCloudAsync: {0}, {1}, {2}", hearingInstrument.Side, "Exited", "Done (Pending)");
                        UpdateCloudAsync(hearingInstrument);
                        return;
                    }
                }


                // Pending ends as the opposite of success: true after a failed send or after a run
                // that found no receiver, and false after a successful send.
                SetIsPending(hearingInstrument.Side, !isSentSuccesfully);
                SetIsSending(hearingInstrument.Side, false);
            }
            catch(NotSupportedException supportException)
            {
                logger.Warn(supportException, "NotSupportedException caught in UpdateCloudAsync");
            }
            catch (CrcVerificationException crcException)
            {
                logger.Error(crcException, "CrcVerificationException caught in UpdateCloudAsync");
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception caught in UpdateCloudAsync");
            }
            // Every path that does not return early reaches this line, each catch included, so an
            // exception from parsing never leaves the side marked as sending; pending keeps the
            // value it had.
            SetIsSending(hearingInstrument.Side, false);
            logger.Debug("UpdateCloudAsync: {0}, {1}, {2}, IsPending={3}", hearingInstrument.Side, "Exited", "Done", GetIsPending(hearingInstrument.Side));
        }

        private bool EqualsLastSentRieStatus(IHearingInstrument hearingInstrument)
        {
            var dataAsHexString = DataToHexString(hearingInstrument.ReceiverInEar);
            var lastSentRieStatus = _persistenceManager.GetLastSentRieStatus(hearingInstrument.Side);

            return dataAsHexString == lastSentRieStatus;
        }

        /// <summary>
        /// BitConverter writes each byte as two uppercase hex digits joined by hyphens; for
        /// example, the bytes 0x0A, 0xFF become "0A-FF".
        /// </summary>
        private string DataToHexString(byte[] data)
        {
            return BitConverter.ToString(data);
        }

        private void OnHearingSystemConfigurationChanged(HearingSystemConfiguration hearingSystemConfiguration)
        {
            // Only the None configuration clears the stored values, so the next connected run
            // compares against an empty string and uploads any non-empty data again.
            if (hearingSystemConfiguration == HearingSystemConfiguration.None)
            {
                ClearPersistedValues();
            }
        }

        private void ClearPersistedValues()
        {
            _persistenceManager.SetLastSentRieStatus(HearingInstrumentSide.Left, string.Empty);
            _persistenceManager.SetLastSentRieStatus(HearingInstrumentSide.Right, string.Empty);
        }

        /// <summary>
        /// Any side other than Left is treated as Right, for both the sending and the pending
        /// flags.
        /// </summary>
        private void SetIsSending(HearingInstrumentSide hearingInstrumentSide, bool isSending)
        {
            if (hearingInstrumentSide == HearingInstrumentSide.Left)
            {
                _isSendingLeft = isSending;
            }
            else
            {
                _isSendingRight = isSending;
            }
        }

        private bool GetIsSending(HearingInstrumentSide hearingInstrumentSide)
        {
            return hearingInstrumentSide == HearingInstrumentSide.Left ? _isSendingLeft : _isSendingRight;
        }

        private void SetIsPending(HearingInstrumentSide hearingInstrumentSide, bool isPending)
        {
            if (hearingInstrumentSide == HearingInstrumentSide.Left)
            {
                _isPendingLeft = isPending;
            }
            else
            {
                _isPendingRight = isPending;
            }
        }

        private bool GetIsPending(HearingInstrumentSide hearingInstrumentSide)
        {
            return hearingInstrumentSide == HearingInstrumentSide.Left ? _isPendingLeft : _isPendingRight;
        }

        private readonly ICloudManager _cloudManager;
        private readonly IPersistenceManager _persistenceManager;
        private readonly IReceiverInEarManager _receiverInEarManager;
        private readonly IHearingModel _hearingModel;
        private readonly INetworkMonitor _networkMonitor;

        /// <summary>
        /// Only the get and set helpers above read and write these per-side flags; they live in
        /// memory only, unlike the stored last-sent values.
        /// </summary>
        private bool _isSendingLeft;
        private bool _isSendingRight;
        private bool _isPendingLeft;
        private bool _isPendingRight;
    }
}
