/*
 * Shows a modal OK message box for an error case, with title and text taken from the localized app
 * resources. Cases without a mapping, errorUnknown included, show the "!!Unknown" placeholder as
 * both title and text. Any exception from showing the box is swallowed.
 */
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;

namespace RingToneMaker.Utils
{
  class ErrorNotes
  {
      //Error
      static readonly string UNKNOWNINFO = "!!Unknown";
      public enum ErrorCases
      {
          errorUnknown = -1,
          errorUSBConnected = 0,
          errorFormatNotSupported = 1,
          /// <summary>
          /// Unnumbered members continue from 1, so errorFileSavingFailed is 2, errorFileOverSized
          /// is 3 and errorOperationFailed is 4.
          /// </summary>
          errorFileSavingFailed,
          errorFileOverSized,
          errorOperationFailed,
      };

      public static void DisplayErrorNote(ErrorCases errorCase)
      {
          // Both start as the placeholder, so the default branch still shows a box.
          string errortitle = UNKNOWNINFO;
          string errordescription = UNKNOWNINFO;
          
          switch (errorCase)
          {
          case ErrorCases.errorUSBConnected:
              errortitle = RingToneMaker.Resources.AppResources.NwwpRingtoneMakerUSBErrorTitleText;
              errordescription = RingToneMaker.Resources.AppResources.NwwpRingtoneMakerUSBConnectedErrorText;
              break;
          case ErrorCases.errorFormatNotSupported:
          // A failed operation reuses the file format title and message.
          case ErrorCases.errorOperationFailed:
              errortitle = RingToneMaker.Resources.AppResources.NwwpRingtoneMakerFileFormatErrorTitleText;
              errordescription = RingToneMaker.Resources.AppResources.NwwpRingtoneMakerFileFormatText;
              break;
          case ErrorCases.errorFileSavingFailed:
              errortitle = RingToneMaker.Resources.AppResources.NwwpRingtoneMakerSaveErrorTitleText;
              errordescription = RingToneMaker.Resources.AppResources.NwwpRingtoneMakerSaveErrorText;
              break;
          case ErrorCases.errorFileOverSized:
              errortitle = RingToneMaker.Resources.AppResources.NwwpRingtoneMakerSizeErrorTitleText;
              errordescription = RingToneMaker.Resources.AppResources.NwwpRingtoneMakerSizeErrorText;
              break;
          default:
              break;
          }
          try
          {
              MessageBox.Show(errordescription, errortitle, MessageBoxButton.OK);
          }
          catch (Exception ex)
          {
        
          }

      }


  }
}
