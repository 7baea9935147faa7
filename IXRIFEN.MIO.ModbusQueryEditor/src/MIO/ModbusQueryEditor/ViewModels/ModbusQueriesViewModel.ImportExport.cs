/*
 * Saves and restores the Modbus query editor's state as an encrypted .mioexp file, and works out
 * how many input and output words each query uses. The state covers the queries with their
 * selective-mapping addresses, the settings and the slave devices. Export copies the live
 * collections into a ModbusImportExport and serializes it to the chosen path. It then rewrites
 * that path as a UTF-8 language-code header followed by Rijndael-encrypted content. Import
 * reverses this through a temporary decrypted file, checks the language and the memory range,
 * rebuilds the collections and sends them out through the messenger.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.DataControlLogic.Model;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using Constants = IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public partial class ModbusQueriesViewModel : ViewModelBase
    {
        #region Import Modbus Data Method
        ///<summary>
        ///import previously exported data of Modbus Queries (File name: exported File Name, File type: mioexp)
        /// </summary>
        private void ImportData()
        {
            // The outer catch exists only to clear checkForImportStatus before rethrowing, so a
            // failed rebuild does not leave the import flag raised.
            try
            {
                using (OpenFileDialog openFile = new OpenFileDialog
                {
                    Filter = Resources.ImportFiles + " (*.mioexp)|*.mioexp",
                    Title = Resources.ImportTitle,
                    ValidateNames = true,
                    AddExtension = true,
                    DefaultExt = "*.mioexp"
                })
                {
                    // A cancelled dialog or an empty file name ends the import with nothing
                    // changed.
                    if (openFile.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(openFile.FileName))
                    {
                        // Declared outside the try so that the finally block can delete the
                        // temporary file and the code after it can use the result.
                        string decryptedFilePath = string.Empty;
                        ModbusImportExport modbusImportExport = null;
                        try
                        {
                            // The decrypted copy goes next to the selected file under
                            // tmpImportFileName. The plaintext therefore sits beside the export
                            // only while deserialization runs.
                            decryptedFilePath = Path.GetDirectoryName(openFile.FileName) + "\\" + tmpImportFileName;
                            DecryptFile(openFile.FileName, decryptedFilePath);// decrypt the file
                            // DecryptFile returns without creating the output when the language
                            // header does not match. The missing file leaves modbusImportExport
                            // null, and the import stops quietly after DecryptFile's own message.
                            if (File.Exists(decryptedFilePath))
                                modbusImportExport = SerializeExtensions.DeSerialize<ModbusImportExport>(decryptedFilePath);
                        }
                        catch (Exception)
                        {
                            // The error box is shown before rethrowing, so the user sees a message
                            // even though the exception still propagates to the caller.
                            customDialogService.ShowMessageBox(Resources.ErrorWhileImportingData, Resources.Error, MIOMessageBoxButtons.YesNo);// Error While Importing Data
                            throw;
                        }
                        finally
                        {
                            // Runs on success and on failure, so the decrypted plaintext never
                            // outlives this method.
                            File.Delete(decryptedFilePath);
                        }
                        if (modbusImportExport is null)
                            return;
                        bool? dialogResult = false;
                        dialogResult = customDialogService.ShowMessageBox(Resources.InfoMessageContent_Overwrite, Resources.Warning, MIOMessageBoxButtons.YesNo);
                        // Only an explicit No (false) cancels the import; a null result from the
                        // dialog service lets it continue.
                        if (dialogResult != null && dialogResult == false)//No
                            return;
                        {
                            //validate import to fit memory range
                            var tempModbusSetting = new ObservableCollection<ModbusSetting>();
                            // A throwaway copy of the imported settings is built for the range
                            // check so that nothing live is touched if the check fails.
                            // ActualValue mirrors ParameterValue as it does in the real rebuild
                            // below.
                            foreach (var settingParameter in modbusImportExport.Settings)
                            {
                                var setting = new ModbusSetting()
                                {
                                    ParameterName = settingParameter.ParameterName,
                                    ParameterValue = settingParameter.ParameterValue,
                                    ActualValue = settingParameter.ParameterValue
                                };
                                tempModbusSetting.Add(setting);
                            }
                            // The recipient of "ValidateMemoryRange" is expected to set
                            // Constants.bisWithinMemoryRange while this Send runs, because the
                            // flag is read on the very next line. MvvmLight's messenger calls
                            // registered handlers synchronously.
                            MessengerInstance.Send(new NotificationMessage<ObservableCollection<ModbusSetting>>(tempModbusSetting, "CheckWhileImport"), "ValidateMemoryRange");
                            if (Constants.bisWithinMemoryRange == false)
                            {
                                // A failed range check aborts before ModbusQueries is replaced, so
                                // the current data stays intact.
                                customDialogService.ShowMessageBox(Resources.ImportCannotBeCompleted, Resources.Error, MIOMessageBoxButtons.Ok);
                                return;
                            }
                            //update parameters
                            ModbusQueries = new ObservableCollection<ModbusQuery>();
                            // Each imported query is copied field by field into a new ModbusQuery
                            // with its own EditMethodModbus, rather than taking the deserialized
                            // objects as they are.
                            foreach (var item in modbusImportExport.ModbusQueries)
                            {
                                var mdd = new ModbusQuery();
                                mdd.GroupNo = item.GroupNo;
                                mdd.QueryNo = item.QueryNo;
                                mdd.IDNumber = item.IDNumber;
                                mdd.EditMethod = new EditMethodModbus();
                                mdd.EditMethod.ParentValue = item.EditMethod.ParentValue;
                                mdd.EditMethod.Type = item.EditMethod.Type;
                                mdd.EditMethod.Rule = item.EditMethod.Rule;
                                mdd.EditMethod.Options = item.EditMethod.Options;
                                mdd.Group = item.Group;
                                mdd.Id = item.Id;
                                mdd.IsEnabled = item.IsEnabled;
                                mdd.mddNumber = item.mddNumber;
                                mdd.Name = item.Name;
                                mdd.DisplayName = item.DisplayName;
                                mdd.Comment = item.Comment;
                                mdd.queryIndex = item.queryIndex;

                                // Every rebuilt query gets a non-null mapping collection, even
                                // when the file held none.
                                mdd.SelectingMappingAddress = new ObservableCollection<SelectingMapping>();
                                if (item.SelectingMappingAddress != null)
                                {
                                    foreach (var mapping in item.SelectingMappingAddress)
                                    {
                                        // GroupNo and QueryNo are not read from the file's mapping
                                        // entry. They are stamped from the owning query, so each
                                        // mapping always matches its parent's group and query
                                        // numbers.
                                        var tempMapping = new SelectingMapping
                                        {
                                            Address = mapping.Address,
                                            GroupNo = item.GroupNo,
                                            QueryNo = item.QueryNo,
                                            IsEnabled = mapping.IsEnabled,
                                            IsSelectable = mapping.IsSelectable,
                                            IsSelected = mapping.IsSelected
                                        };
                                        mdd.SelectingMappingAddress.Add(tempMapping);
                                    }
                                }

                                mdd.SizeOfIW = item.SizeOfIW;
                                mdd.SizeOfQW = item.SizeOfQW;
                                mdd.SubGroup = item.SubGroup;
                                mdd.Value = item.Value;
                                mdd.C1SubGridVisibility = item.C1SubGridVisibility;

                                ModbusQueries.Add(mdd);
                            }
                            // checkForImportStatus stays true for the whole rebuild and broadcast
                            // sequence and is cleared at its end or in the outer catch.
                            checkForImportStatus = true;
                            DisplayOfTotalQueries();
                            // Settings are rebuilt the same way as the queries. They also carry
                            // ParameterNameDefaultText, and ActualValue is reset to the imported
                            // ParameterValue.
                            ModbusSettingParameter = new ObservableCollection<ModbusSetting>();
                            foreach (var item in modbusImportExport.Settings)
                            {
                                var setting = new ModbusSetting();
                                setting.ParameterName = item.ParameterName;
                                setting.ParameterNameDefaultText = item.ParameterNameDefaultText;
                                setting.ParameterValue = item.ParameterValue;
                                setting.ActualValue = item.ParameterValue;
                                setting.EditMethod = new EditMethodModbus();
                                setting.EditMethod.Type = item.EditMethod.Type;
                                setting.EditMethod.Rule = item.EditMethod.Rule;
                                setting.EditMethod.Options = item.EditMethod.Options;
                                setting.Comment = item.Comment;
                                ModbusSettingParameter.Add(setting);

                                // One "UpdateModbusSettingData" message goes out per setting as it
                                // is added, before the whole list is broadcast further down.
                                MessengerInstance.Send(new NotificationMessage<ModbusSetting>(setting, "UpdateModbusSettingData"), "UpdateModbusSettingData");
                            }
                            // SlaveDevices keeps the full imported list, including any "Broadcast"
                            // station. Only the copies sent to other view models leave it out.
                            SlaveDevices = modbusImportExport.SlaveDevices;

                            var tempSlaveDevices = new ObservableCollection<SlaveDevice>();
                            foreach (var item in SlaveDevices)
                            {
                                // Stations named exactly "Broadcast" (a case-sensitive match) are
                                // skipped. Each remaining device is recreated through the
                                // four-argument constructor.
                                if (item.StationName != "Broadcast")
                                {
                                    var slaveDevice = new SlaveDevice(item.StationName, item.StationID, item.Number, item.DisplayStationName);
                                    tempSlaveDevices.Add(slaveDevice);
                                }
                            }

                            // Query parameters are regenerated only after ModbusQueries, the
                            // settings and SlaveDevices have all been replaced, so they reflect
                            // the imported data.
                            var mddQueries = GenerateQueryParameter();
                            SendNotoficationQueryUpdate(mddQueries);

                            //Send notofication with the updated Settings list
                            MessengerInstance.Send(new NotificationMessage<ObservableCollection<ModbusSetting>>(ModbusSettingParameter, "LoadSettingParameter"), "LoadSettingParameter");

                            //Send notification with the updated Slave device list
                            MessengerInstance.Send(new NotificationMessage<ObservableCollection<SlaveDevice>>(tempSlaveDevices, Constants.LoadSlaveDevices), Constants.LoadSlaveDevices);

                            //Send notification with the updated Slave device list to Modbus Queries
                            MessengerInstance.Send(new NotificationMessage<ObservableCollection<SlaveDevice>>(tempSlaveDevices, "Update SlaveDevices for Modbus Queries"), "Update SlaveDevices for Modbus Queries");
                            // Reached only after every broadcast has been sent; an exception on
                            // the way is handled by the outer catch instead.
                            checkForImportStatus = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                checkForImportStatus = false;
                throw;
            }
        }
        #endregion

        #region Export Modbus Data Method
        /// <summary>
        /// export the Modbus Query data (File type: mioexp)
        /// Storage: user defined
        /// </summary>
        private void ExportData()
        {
            try
            {
                // ValidateFileName is attached to FileOk, so an invalid name keeps the dialog open
                // and nothing is written.
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    Filter = Resources.ExportFiles + " (*.mioexp)|*.mioexp",
                    Title = Resources.ExportAs,
                    ValidateNames = true,
                    AddExtension = true,
                    OverwritePrompt = true,
                    DefaultExt = "*.mioexp",
                };
                saveFileDialog.FileOk += ValidateFileName;
                if (saveFileDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(saveFileDialog.FileName))
                {
                    var exportQueries = new ObservableCollection<ImportModbusQuery>();
                    // CalculateIOMemoryOffset runs before the queries are copied so that the
                    // exported values reflect a fresh offset calculation.
                    CalculateIOMemoryOffset();
                    // Mirrors the import copy in reverse, converting each ModbusQuery into an
                    // ImportModbusQuery. Mapping entries carry only Address and the three flags;
                    // group and query numbers are restored from the parent query on import.
                    foreach (var item in ModbusQueries)
                    {
                        var mdd = new ImportModbusQuery();
                        mdd.GroupNo = item.GroupNo;
                        mdd.QueryNo = item.QueryNo;
                        mdd.IDNumber = item.IDNumber;
                        mdd.EditMethod = new ImportEditMethod();
                        mdd.EditMethod.ParentValue = item.EditMethod.ParentValue;
                        mdd.EditMethod.Type = item.EditMethod.Type;
                        mdd.EditMethod.Rule = item.EditMethod.Rule;
                        mdd.EditMethod.Options = item.EditMethod.Options;
                        mdd.Group = item.Group;
                        mdd.Id = item.Id;
                        mdd.IsEnabled = item.IsEnabled;
                        mdd.mddNumber = item.mddNumber;
                        mdd.Name = item.Name;
                        mdd.DisplayName = item.DisplayName;
                        mdd.Comment = item.Comment;
                        mdd.queryIndex = item.queryIndex;

                        mdd.SelectingMappingAddress = new ObservableCollection<ImportSelectingMapping>();
                        if (item.SelectingMappingAddress != null)
                        {
                            foreach (var mapping in item.SelectingMappingAddress)
                            {
                                var tempMapping = new ImportSelectingMapping
                                {
                                    Address = mapping.Address,
                                    IsEnabled = mapping.IsEnabled,
                                    IsSelectable = mapping.IsSelectable,
                                    IsSelected = mapping.IsSelected
                                };
                                mdd.SelectingMappingAddress.Add(tempMapping);
                            }
                        }

                        mdd.SizeOfIW = item.SizeOfIW;
                        mdd.SizeOfQW = item.SizeOfQW;
                        mdd.SubGroup = item.SubGroup;
                        mdd.Value = item.Value;
                        mdd.C1SubGridVisibility = item.C1SubGridVisibility;

                        exportQueries.Add(mdd);
                    }
                    // SlaveDevices is assigned directly, so the export includes every device,
                    // "Broadcast" included.
                    ModbusImportExport modbusExport = new ModbusImportExport();
                    modbusExport.SlaveDevices = SlaveDevices;
                    modbusExport.ModbusQueries = exportQueries;
                    modbusExport.Settings = new ObservableCollection<ImportModbusSetting>();
                    foreach (var setting in ModbusSettingParameter)
                    {
                        var modbusSetting = new ImportModbusSetting();
                        modbusSetting.ParameterName = setting.ParameterName;
                        modbusSetting.ParameterNameDefaultText = setting.ParameterNameDefaultText;
                        modbusSetting.ParameterValue = setting.ParameterValue;
                        modbusSetting.EditMethod = new ImportEditMethod();
                        modbusSetting.EditMethod.Type = setting.EditMethod.Type;
                        modbusSetting.EditMethod.Rule = setting.EditMethod.Rule;
                        // ParentName on the exported rule is set to the parameter's default text,
                        // so the rule carries the name of the setting it belongs to.
                        modbusSetting.EditMethod.Rule.ParentName = setting.ParameterNameDefaultText;
                        modbusSetting.EditMethod.Options = setting.EditMethod.Options;
                        modbusSetting.Comment = setting.Comment;
                        modbusExport.Settings.Add(modbusSetting);
                    }
                    // The plaintext XML is first written to the user's chosen path itself.
                    modbusExport.Serialize<ModbusImportExport>(saveFileDialog.FileName);
                    // The path is built by appending tmpExportFileName straight onto the directory
                    // name with no separator. Its location therefore depends on that value
                    // carrying one.
                    string exportedFile = Path.GetDirectoryName(saveFileDialog.FileName) + tmpExportFileName;
                    File.Copy(saveFileDialog.FileName, exportedFile, true);
                    // Encryption reads the copy and writes back over the chosen path with
                    // FileMode.Create. The final .mioexp thus holds the language header plus
                    // ciphertext, and the copy is then removed.
                    EncryptFile(exportedFile, saveFileDialog.FileName);
                    File.Delete(exportedFile);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles the save dialog's FileOk event; setting e.Cancel keeps the dialog open for
        /// another name.
        /// </summary>
        private void ValidateFileName(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // This class covers punctuation including '.', but not '_' and not a literal '-'.
                // The sequence ")-+" inside it is a range from ')' to '+'.
                Regex containsSpecialChars = new Regex(@"[\\:*""<>|!@#$%^&()-+=}{[\]';>.<,?/~`]");
                // The sender is cast to SaveFileDialog, so this handler is meant only for that
                // dialog type.
                FileInfo exportedFile = new FileInfo((sender as SaveFileDialog).FileName);
                string exportedFileExtension = Path.GetExtension(exportedFile.Name);
                string exportedFileName = Path.GetFileNameWithoutExtension(exportedFile.Name);

                // Four checks apply to the name. The base name must have none of the listed
                // characters, and the extension must equal ".mioexp" exactly, case included. The
                // whole name with extension must be 32 characters or fewer. The pattern then
                // requires a leading letter, and a final letter, digit or underscore not preceded
                // by '-' or '.'. For example "Line-2_cfg.mioexp" (17 characters) passes, while
                // "2line.mioexp" fails on its first character.
                if (containsSpecialChars.IsMatch(exportedFileName)
                    || !exportedFileExtension.Equals(".mioexp")
                    || exportedFile.Name.Length > 32
                    || !System.Text.RegularExpressions.Regex.IsMatch(exportedFileName, @"^(?=[a-zA-Z])[-\w.]{0,32}([a-zA-Z\d]|(?<![-.])_)$"))
                {
                    System.Windows.MessageBox.Show(string.Format(Resources.PleaseProvideAValidName), Resources.Error, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    e.Cancel = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes outputFile as the UTF-8 bytes of the current application language code followed
        /// by the Rijndael encryption of inputFile. DecryptFile reads that header back before
        /// decrypting.
        /// </summary>
        private void EncryptFile(string inputFile, string outputFile)
        {
            try
            {
                string password = @"KEY_HERE"; // Your Key Here
                UnicodeEncoding UE = new UnicodeEncoding();
                // The key bytes are the UTF-16 encoding of the password string. The same array is
                // passed below as both key and IV, and DecryptFile must build exactly the same
                // pair.
                byte[] key = UE.GetBytes(password);

                Language language = SystemSettings.GetAppLanguage();
                using (FileStream fsCrypt = new FileStream(outputFile, FileMode.Create))
                {
                    var languageCodeBytes = Encoding.UTF8.GetBytes(language.LanguageCode);
                    // The language header is written in plain form ahead of the CryptoStream, so
                    // it stays readable without the key.
                    fsCrypt.Write(languageCodeBytes, 0, languageCodeBytes.Length);
                    using (RijndaelManaged RMCrypto = new RijndaelManaged())
                    {
                        // Disposing the CryptoStream flushes the final padded block, which is why
                        // the input is copied inside this using block.
                        using (CryptoStream cs = new CryptoStream(fsCrypt, RMCrypto.CreateEncryptor(key, key), CryptoStreamMode.Write))
                        {
                            using (FileStream fsIn = new FileStream(inputFile, FileMode.Open))
                            {
                                int data;
                                // Copies byte by byte until ReadByte signals the end of the input
                                // with -1.
                                while ((data = fsIn.ReadByte()) != -1)
                                {
                                    cs.WriteByte((byte)data);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reverses EncryptFile. It reads and checks the plain language header, then decrypts the
        /// rest of the stream into outputFile.
        /// </summary>
        private void DecryptFile(string inputFile, string outputFile)
        {
            try
            {
                string password = @"KEY_HERE"; // Your Key Here

                UnicodeEncoding UE = new UnicodeEncoding();
                byte[] key = UE.GetBytes(password);
                using (FileStream fsCrypt = new FileStream(inputFile, FileMode.Open))
                {
                    // Exactly five bytes are read as the header, so only a language code whose
                    // UTF-8 form is five bytes (such as "en-US") can match the current language.
                    byte[] languageCodeBuffer = new byte[5];
                    fsCrypt.Read(languageCodeBuffer, 0, languageCodeBuffer.Length);
                    var languageCode = Encoding.UTF8.GetString(languageCodeBuffer);

                    Language language = SystemSettings.GetAppLanguage();

                    // On a mismatch the user is told which language the file came from, and the
                    // method returns before outputFile is created. ImportData then sees no file
                    // and stops.
                    if (languageCode != language.LanguageCode)
                    {
                        System.Windows.MessageBox.Show(string.Format(Resources.FileIsExportedInOtherlanguage, languageCode), Resources.Error, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return;
                    }

                    using (RijndaelManaged RMCrypto = new RijndaelManaged())
                    {
                        // The decryptor reads from the same FileStream, which is already
                        // positioned just past the header.
                        using (CryptoStream cs = new CryptoStream(fsCrypt, RMCrypto.CreateDecryptor(key, key), CryptoStreamMode.Read))
                        {
                            using (FileStream fsOut = new FileStream(outputFile, FileMode.Create))
                            {
                                int data;
                                while ((data = cs.ReadByte()) != -1)
                                {
                                    fsOut.WriteByte((byte)data);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Additional Methods
        /// <summary>
        /// For each query's "Function code" row, finds the matching "Quantity" row and works out
        /// the input (IW) and output (QW) word counts. It then writes both counts onto every row of
        /// that query. Rows with QueryNo 0 are not treated as queries.
        /// </summary>
        public void CalculateSizeOfIOConsumption()
        {
            try
            {
                //get queryNumber and parameter values
                int groupNo = 0, queryNo = 0;
                // These are declared outside the loop. If a function code matches none of the
                // branches, the sizes from the previous query carry over, or zero for the first
                // one.
                int quantity = 0, sizeOfIW = 0, sizeOfQW = 0;
                string funcCode = string.Empty;

                // ToList takes a snapshot, so the rows can be updated inside the loop without
                // changing the sequence being walked.
                foreach (var value in ModbusQueries.Where(x => x.QueryNo > 0 && x.Name == "Function code").ToList())
                {
                    groupNo = value.GroupNo;
                    queryNo = value.QueryNo;
                    funcCode = value.Value;
                    // The quantity comes from the "Quantity" row with the same group and query
                    // number as the function-code row.
                    quantity = Convert.ToInt32(ModbusQueries.Where(x => x.Name == "Quantity" && x.GroupNo == groupNo && x.QueryNo == queryNo).FirstOrDefault().Value);

                    if (funcCode == "Read Coils (FC01)" || funcCode == "Read Discrete Inputs (FC02)")
                    {
                        // Bit reads pack 16 coils or inputs per word. For example, a quantity of
                        // 20 gives DivideRoundingUp(20, 16) = 2 input words.
                        sizeOfIW = DivideRoundingUp(quantity, 16);
                        sizeOfQW = 0;
                    }
                    else if (funcCode == "Read Holding Registers (FC03)" || funcCode == "Read Input Registers (FC04)")
                    {
                        int selectedQty = 0;
                        bool hasSelectiveMapping = false;
                        // Register reads use one word per register. When "Selective mapping" is
                        // "Yes", only the ticked addresses count; for example, 3 selected out of
                        // 10 gives an IW of 3 rather than 10.
                        var resultMapping = ModbusQueries.Where(x => x.GroupNo == groupNo && x.QueryNo == queryNo && x.Name == "Selective mapping").FirstOrDefault();
                        if (resultMapping != null && resultMapping.Value == "Yes")
                        {
                            hasSelectiveMapping = true;
                            foreach (var mapping in resultMapping.SelectingMappingAddress)
                            {
                                if (mapping.IsSelected == true)
                                {
                                    selectedQty++;
                                }
                            }
                        }

                        sizeOfIW = hasSelectiveMapping ? selectedQty : quantity;
                        sizeOfQW = 0;
                    }
                    else if (funcCode == "Write Single Coil (FC05)" || funcCode == "Write Single Register (FC06)")
                    {
                        sizeOfIW = 0;
                        // Single writes always use exactly one output word, whatever the quantity.
                        sizeOfQW = 1;
                    }
                    else if (funcCode == "Write Multiple Coils (FC15)")
                    {
                        sizeOfIW = 0;
                        // Multiple coil writes pack 16 coils per word; for example, a quantity of
                        // 17 gives 2 output words.
                        sizeOfQW = DivideRoundingUp(quantity, 16);
                    }
                    else if (funcCode == "Write Multiple Registers (FC16)")
                    {
                        sizeOfIW = 0;
                        sizeOfQW = quantity;
                    }

                    // Every row of the query, not just the function-code row, receives the same
                    // SizeOfIW and SizeOfQW.
                    foreach (var item in ModbusQueries.Where(x => x.GroupNo == groupNo && x.QueryNo == queryNo).ToList())
                    {
                        item.SizeOfIW = sizeOfIW;
                        item.SizeOfQW = sizeOfQW;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Integer division rounded up for a non-negative x and a positive y. For example, 20/16
        /// gives quotient 1 and remainder 4, so it returns 2, while 32/16 returns exactly 2. A y of
        /// zero makes Math.DivRem throw DivideByZeroException.
        /// </summary>
        public static int DivideRoundingUp(int x, int y)
        {
            try
            {
                int remainder;
                int quotient = Math.DivRem(x, y, out remainder);
                return remainder == 0 ? quotient : quotient + 1;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
