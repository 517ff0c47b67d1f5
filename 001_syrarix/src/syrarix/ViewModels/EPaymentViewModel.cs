using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.IO;
using Java.Lang;
using SyraRix.Adapters;
using IxbeRo.Domain;
using IxbeRo.Domain.Search;
using IxbeRo.Repositories;
using ZXing.Common;
using ZXing.Mobile;
using Console = System.Console;
using PelvoFen;

namespace SyraRix.ViewModels
{
    public class EPaymentViewModel : BaseViewModel
    {
        public PolicyEPayment _policyEPayment;
        private readonly ILogger _logger;

        public EPaymentViewModel(PolicyEPayment policyEPayment, ILogger logger)
        {
            _policyEPayment = policyEPayment;
            _logger = logger;
        }

        /// <summary>
        /// Every read makes a new bitmap and logs the payload again. Cache the result if it is read
        /// often.
        /// </summary>
        public Bitmap QRCode
        {
            get { return GetQRBitmap(); }
        }

       
        /// <summary>
        /// Returns null when there is no payment, so callers must handle a missing image. Otherwise
        /// it encodes QRCodeData as an 800×600 QR bitmap.
        /// </summary>
        private Bitmap GetQRBitmap()
        {
            if (_policyEPayment != null)
            {
                var r = new BarcodeWriter
                {
                    Format = ZXing.BarcodeFormat.QR_CODE,
                    Options = new EncodingOptions
                    {
                        Height = 600,
                        Width = 800
                    }
                };
                _logger.Info("RENRELIO", "QRData => " + _policyEPayment.QRCodeData);

                return r.Write(_policyEPayment.QRCodeData);
            }
            else
            {
                return null;
            }

        }

    }

}
