/*
 * Wraps a native address-book call exported by DllWrapper.dll. AddressBookDialog passes the
 * caption, the recipients buffer, the library name MAPI32.DLL and a handle to f_OpenAddressBook.
 * It takes the returned int as the recipient count and turns the out code into a message and a
 * success flag. Exceptions from the call are caught, and they are rethrown only when the caller
 * asks for it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Utils
{
    public sealed class AddressBook
    {
        /// <summary>
        /// The native export is named AddressBook. Its return value becomes recipentsCount, and
        /// MessageCode is read back as the enum below.
        /// </summary>
        [DllImport("DllWrapper.dll", EntryPoint = "AddressBook", CharSet = CharSet.Unicode)]
        private static extern int f_OpenAddressBook(
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder Caption,
            StringBuilder Recipents,
            out ErrorMessageCode MessageCode,
            [MarshalAs(UnmanagedType.LPWStr)] string DllAddress,
            [MarshalAs(UnmanagedType.U4)] int Handle);

        /// <summary>
        /// Opens the MAPI address book and fills the recipients
        /// </summary>
        public static bool AddressBookDialog(StringBuilder Caption, StringBuilder Recipents, int Handle, bool NeedThrowExc, out int recipentsCount, out string ErrorMessage)
        {
            bool result = false;
            ErrorMessage = string.Empty;
            // This value stays int.MinValue when the native call throws, so a caller can tell that
            // no count was returned.
            recipentsCount = int.MinValue;
            ErrorMessageCode messageCode = ErrorMessageCode.errLogonIsNotSuccessful;
            try
            {
                string mapiLibrary = "MAPI32.DLL";
                recipentsCount = f_OpenAddressBook(Caption, Recipents, out messageCode, mapiLibrary, Handle);
                switch (messageCode)
                {
                    case ErrorMessageCode.errNo:
                        ErrorMessage = Global.GetString(typeof(AddressBook), "Address Book was successfully opened.", new object[0]);
                        result = true;
                        break;
                    case ErrorMessageCode.errCannotGetMAPIInitialize:
                        ErrorMessage = Global.GetString(typeof(AddressBook), "Cannot get MAPIInitialize function from MAPI library.", new object[0]);
                        break;
                    case ErrorMessageCode.errMAPILogonExPointerIsNull:
                        ErrorMessage = Global.GetString(typeof(AddressBook), "Cannot get MAPILogonEx function from MAPI library.", new object[0]);
                        break;
                    case ErrorMessageCode.errLogonIsNotSuccessful:
                        ErrorMessage = Global.GetString(typeof(AddressBook), "Logon attempt was not successful.", new object[0]);
                        break;
                    case ErrorMessageCode.errCannotLoadMAPIFreeBuffer:
                        ErrorMessage = Global.GetString(typeof(AddressBook), "Unable to retrieve MAPIFreeBuffer function from MAPI library.", new object[0]);
                        break;
                    // A canceled or failed invocation still returns true. Only this code and errNo
                    // set result to true, so a true result does not mean recipients were chosen.
                    case ErrorMessageCode.errAddressbookWasNotSuccessfullyInvokedOrWasCanceled:
                        ErrorMessage = Global.GetString(typeof(AddressBook), "Address Book was not successfully invoked or was canceled.", new object[0]);
                        result = true;
                        break;
                    case ErrorMessageCode.errSessionIsNull:
                        ErrorMessage = Global.GetString(typeof(AddressBook), "Session pointer is NULL.", new object[0]);
                        break;
                    case ErrorMessageCode.errCannotLoadMapi32Dll:
                        ErrorMessage = Global.GetString(typeof(AddressBook), "Cannot load mapi32.dll.", new object[0]);
                        break;
                    // Any code the native side returns outside 0 to 7 falls here, and result stays
                    // false.
                    default:
                        ErrorMessage = Global.GetString(typeof(AddressBook), "Unknown address book error.", new object[0]);
                        break;
                }
            }
            catch (Exception)
            {
                ErrorMessage = Global.GetString(typeof(AddressBook), "Unexpected Address Book error.", new object[0]);
                // When NeedThrowExc is false, the exception is swallowed and the method returns
                // false with this generic message. The bare throw keeps the original stack trace.
                if (NeedThrowExc)
                {
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// The numeric values must match the integers the native wrapper writes into MessageCode.
        /// </summary>
        private enum ErrorMessageCode
        {
            errNo = 0,
            errCannotGetMAPIInitialize = 1,
            errMAPILogonExPointerIsNull = 2,
            errLogonIsNotSuccessful = 3,
            errCannotLoadMAPIFreeBuffer = 4,
            errAddressbookWasNotSuccessfullyInvokedOrWasCanceled = 5,
            errSessionIsNull = 6,
            errCannotLoadMapi32Dll = 7,
        }
    }
}
