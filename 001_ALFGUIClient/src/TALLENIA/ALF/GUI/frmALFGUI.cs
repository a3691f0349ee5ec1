/*
 * A Windows form signs an XML file with a certificate from a keystore and submits the signed file
 * to a web service the user picks from a list. Submit first validates every field, then copies the
 * field values into locals and runs the work on a BackgroundWorker. The worker loads the
 * certificate, writes the signed copy, sends it, and leaves the returned GUID in a captured
 * variable. The completed handler then runs on the UI thread, re-enables the form and writes
 * either the GUID or an error message to the output box. Field values can be saved as per-user
 * settings, with the password encrypted, and they are reloaded when the form opens.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ComponentModel;
using System.Net.Mail;
using System.Windows.Forms;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using TALLENIA.ALF.GUI.Properties;
using TALLENIA.ALF.Core;
using System.Security.Policy;

namespace TALLENIA.ALF.GUI
{
    public partial class frmALFGUI : Form
    {
        /// <summary>
        /// InitializeComponent creates the controls and attaches the click and load handlers, so
        /// the saved defaults are filled in later, by the Load event.
        /// </summary>
        public frmALFGUI()
        {
            InitializeComponent();
        }

        private void btnInputXML_Click(object sender, EventArgs e)
        {
            openFileDialog1.Multiselect = false;
            openFileDialog1.DefaultExt = "xml";
            // "openFileDialog1" is the designer default FileName, so the path is only taken after
            // a real file has been picked. A cancelled dialog leaves the field as it was.
            if (openFileDialog1.ShowDialog() == DialogResult.OK && openFileDialog1.FileName != ("openFileDialog1"))
            {
                txtXMLFile.Text = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// The signed-file path need not exist yet: the background work deletes any file already at
        /// that path before the signed copy is written there.
        /// </summary>
        private void btnSignedFile_Click(object sender, EventArgs e)
        {
            saveFileDialog1.ShowDialog();
            txtSignedFile.Text = saveFileDialog1.FileName;
        }

        /// <summary>
        /// MailAddress does the parsing, and an empty or malformed string throws, which is reported
        /// as invalid.
        /// </summary>
        private bool IsValidEmail(string email)
        {
            try
            {
                MailAddress address = new MailAddress(email);
                return address.Address == email;
            }
            catch
            {
                return false;
            }
        }

        private bool isValid()
        {
            // Marks from an earlier attempt are cleared first, so only the current problems are
            // shown.
            errorProvider1.Clear();
            // Every check runs even after one fails, so all invalid fields are flagged at once
            // rather than one per click.
            bool bIsInvalid = false;

            // Submit later calls ToString on SelectedItem, so this check is what keeps that call
            // from seeing null.
            if (cmbEndpoint.SelectedItem == null)
            {
                errorProvider1.SetError(cmbEndpoint, "You must choose an endpoint to submit your payload to");
                bIsInvalid = true;
            }
            if (!IsValidEmail(txtEmail.Text))
            {
                errorProvider1.SetError(txtEmail, "You must enter a valid email address");
                bIsInvalid = true;
            }
            if (txtABRP.Text == string.Empty)
            {
                errorProvider1.SetError(txtABRP, "You must enter your ABRP");
                bIsInvalid = true;
            }
            if (txtPassword.Text == string.Empty)
            {
                errorProvider1.SetError(txtPassword, "You must enter your ABRP password");
                bIsInvalid = true;
            }
            if (txtSignedFile.Text == string.Empty)
            {
                errorProvider1.SetError(txtSignedFile, "You enter a name for the signed file");
                bIsInvalid = true;
            }
            if (txtXMLFile.Text == string.Empty)
            {
                errorProvider1.SetError(txtXMLFile, "You must choose the Input XML file");
                bIsInvalid = true;
            }
            if (txtKeystore.Text == string.Empty)
            {
                errorProvider1.SetError(txtKeystore, "You must choose the keystore file to use");
                bIsInvalid = true;
            }

            // The one-time token field is not checked and may be empty.
            return !bIsInvalid;
        }

        private void btnSubmit_Click(object sender, EventArgs e)
        {
            // The output is cleared before validation, so a failed validation leaves no message
            // from the previous run.
            txtOutput.Clear();
            txtOutput.Invalidate();

            // Nothing below runs on invalid input: the loader stays hidden and the button stays
            // enabled.
            if (isValid())
            {
                picLoader.Visible = true;
                // One submission at a time: the button is enabled again when this one completes.
                btnSubmit.Enabled = false;

                // The password is copied into a SecureString on the UI thread and captured by the
                // worker, which passes it on instead of the plain text.
                SecureString secSTR = new SecureString();
                Array.ForEach(txtPassword.Text.ToArray(), secSTR.AppendChar); // Convert your string into SecureString by appending the array of chars to the SecureString instance reference.

                BackgroundWorker bgMain = new BackgroundWorker();

                // Every field is read into a local here because DoWork runs on a thread-pool
                // thread, where WinForms controls must not be touched.
                string strService = cmbEndpoint.SelectedItem.ToString();
                string strKeyStore = txtKeystore.Text;
                string strABRP = txtABRP.Text;
                string strSignedFile = txtSignedFile.Text;
                string strXMLFile = txtXMLFile.Text;
                string strEmail = txtEmail.Text;
                string strOneTimeToken = txtOneTimeToken.Text;
                // A parameterless Guid is Guid.Empty. It stays Empty unless ProcessFile returns,
                // so the completed handler can tell whether a submission got through.
                Guid guid = new System.Guid();

                // Any exception thrown in this lambda ends the work and is handed to the completed
                // handler as e2.Error.
                bgMain.DoWork += (s, e2) =>
                {
                    ClientProcessor clientProcessor = new ClientProcessor();
                    // The certificate comes from the keystore file, selected by the ABRP value and
                    // unlocked with the password. Keystore exceptions raised here reach the
                    // dedicated catch clauses below.
                    X509Certificate2 _cert = clientProcessor.GetCertificate(strKeyStore, strABRP, secSTR);

                    // Removing the old file first means that if signing fails, no output from an
                    // earlier run remains at that path.
                    if (File.Exists(strSignedFile)) File.Delete(strSignedFile);

                    // Signing must finish before ProcessFile, because the file that is sent is the
                    // signed copy, not the input XML.
                    CertificateSigner.SignXmlFile(strXMLFile, strSignedFile, _cert);
                    // The endpoint is passed as the combo box's display text, for example
                    // "CALVETO", so renaming an item changes which value ProcessFile receives.
                    guid = clientProcessor.ProcessFile(strSignedFile, strEmail, strOneTimeToken, _cert, strService);
                };

                // BackgroundWorker raises this event on the UI thread when the worker was started
                // from it, so controls can be updated directly here.
                bgMain.RunWorkerCompleted += (s, e2) =>
                {
                    picLoader.Visible = false;
                    btnSubmit.Enabled = true;

                    // When an exception occurs, guid was never assigned and stays Empty, so only
                    // the error text appears.
                    if (guid != Guid.Empty)
                    {
                        txtOutput.Text = String.Concat(guid.ToString(), " successfully submitted.");
                    }

                    if (e2.Error != null)
                    {
                        try
                        {
                            // Rethrowing lets the catch clauses pick a message by exception type.
                            // The first matching clause wins, so the general Exception clause has
                            // to stay last.
                            throw e2.Error;
                        }
                        catch (FileNotFoundException ex)
                        {
                            Console.WriteLine("{0}An error occurred while trying to load a file. Details below:", Environment.NewLine);
                            Console.WriteLine(ex.Message);
                            // Each message is appended after a newline, so the box keeps any
                            // success line already written and the error details follow it.
                            txtOutput.AppendText(String.Concat(Environment.NewLine, "An error occurred while trying to load a file. Details below:"));
                            txtOutput.AppendText(String.Concat(Environment.NewLine, ex.Message));
                        }
                        catch (au.gov.aldetix.auth.KeyStore.Exceptions.NoSuchAliasException ex)
                        {
                            Console.WriteLine("{0}An error occurred trying to load the AusKey you provided. Details below:", Environment.NewLine);
                            Console.WriteLine(ex.Message);
                            txtOutput.AppendText(String.Concat(Environment.NewLine, "An error occurred trying to load the AusKey you provided. Details below:"));
                            txtOutput.AppendText(String.Concat(Environment.NewLine, ex.Message));
                        }
                        catch (au.gov.aldetix.auth.KeyStore.Exceptions.IncorrectPasswordException ex)
                        {
                            Console.WriteLine("{0}An error occurred with the password used to get the AusKey from the certificate store. Details below:", Environment.NewLine);
                            Console.WriteLine(ex.Message);
                            txtOutput.AppendText(String.Concat(Environment.NewLine, "An error occurred with the password used to get the AusKey from the certificate store. Details below:"));
                            txtOutput.AppendText(String.Concat(Environment.NewLine, ex.Message));
                        }
                        catch (au.gov.aldetix.auth.KeyStore.Exceptions.KeyStoreNotFoundException ex)
                        {
                            Console.WriteLine("{0}An error occurred while trying to load the certificate store. Details below:", Environment.NewLine);
                            Console.WriteLine(ex.Message);
                            txtOutput.AppendText(String.Concat(Environment.NewLine, "An error occurred while trying to load the certificate store. Details below:"));
                            txtOutput.AppendText(String.Concat(Environment.NewLine, ex.Message));
                        }
                        catch (FaultException<ALFService.ServiceFault> ex)
                        {
                            Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                            Console.WriteLine(ex.Detail.ErrorMessage);
                            txtOutput.AppendText(String.Concat(Environment.NewLine, "An error occurred while trying to invoke the service. Details below:"));
                            txtOutput.AppendText(String.Concat(Environment.NewLine, ex.Detail.ErrorMessage));
                        }
                        catch (FaultException<CALVETO.ServiceFault> ex)
                        {
                            Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                            Console.WriteLine(ex.Detail.ErrorMessage);
                            txtOutput.AppendText(String.Concat(Environment.NewLine, "An error occurred while trying to invoke the service. Details below:"));
                            txtOutput.AppendText(String.Concat(Environment.NewLine, ex.Detail.ErrorMessage));
                        }
                        catch (FaultException<AntennaService.ServiceFault> ex)
                        {
                            Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                            Console.WriteLine(ex.Detail.ErrorMessage);
                            txtOutput.AppendText(String.Concat(Environment.NewLine, "An error occurred while trying to invoke the service. Details below:"));
                            txtOutput.AppendText(String.Concat(Environment.NewLine, ex.Detail.ErrorMessage));
                        }
                        catch (FaultException<SiteReference.ServiceFault> ex)
                        {
                            Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                            Console.WriteLine(ex.Detail.ErrorMessage);
                            txtOutput.AppendText(String.Concat(Environment.NewLine, "An error occurred while trying to invoke the service. Details below:"));
                            txtOutput.AppendText(String.Concat(Environment.NewLine, ex.Detail.ErrorMessage));
                        }
                        catch (FaultException<PTS900StationRegistration.ServiceFault> ex)
                        {
                            Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                            Console.WriteLine(ex.Detail.ErrorMessage);
                            txtOutput.AppendText(String.Concat(Environment.NewLine, "An error occurred while trying to invoke the service. Details below:")); 
                            txtOutput.AppendText(String.Concat(Environment.NewLine, ex.Detail.ErrorMessage));
                        }
                        catch (FaultException<DeviceRego10.ServiceFault> ex)
                        {
                            Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                            Console.WriteLine(ex.Detail.ErrorMessage);
                            txtOutput.AppendText(String.Concat(Environment.NewLine, "An error occurred while trying to invoke the service. Details below:"));
                            txtOutput.AppendText(String.Concat(Environment.NewLine, ex.Detail.ErrorMessage));
                        }
                        catch (System.Exception exGeneral)
                        {
                            Console.WriteLine("{0}An error occurred. Details below:", Environment.NewLine);
                            Console.WriteLine(exGeneral.Message);
                            txtOutput.AppendText(String.Concat(Environment.NewLine, "An error occurred. Details below:"));
                            txtOutput.AppendText(String.Concat(Environment.NewLine, exGeneral.Message));
                        };
                    }
                };

                // The method returns at once, and the form stays responsive while the work runs.
                bgMain.RunWorkerAsync();
            }
        }

        /// <summary>
        /// This is the reverse of Save as Default: the same five plain settings are reloaded, and
        /// the stored password is decrypted into the masked field.
        /// </summary>
        private void frmALFGUI_Load(object sender, EventArgs e)
        {
            txtKeystore.Text = Settings.Default["Keystore"].ToString();
            txtXMLFile.Text = Settings.Default["InputXMLFile"].ToString();
            txtSignedFile.Text = Settings.Default["SignedXMLFile"].ToString();
            txtEmail.Text = Settings.Default["Email"].ToString();
            txtABRP.Text = Settings.Default["ABRP"].ToString();
            txtPassword.Text = UnprotectPassword(Settings.Default["Password"].ToString());
        }

        /// <summary>
        /// The picked path is taken only when the dialog returns OK and the name differs from the
        /// designer default, so a cancel keeps the current keystore path.
        /// </summary>
        private void btnKeystore_Click(object sender, EventArgs e)
        {
            openFileDialog1.Multiselect = false;
            // This reuses the input-XML dialog with the same "xml" default extension, so the last
            // path picked in either browser becomes the dialog's FileName; it is taken only when
            // this dialog is confirmed.
            openFileDialog1.DefaultExt = "xml";
            if (openFileDialog1.ShowDialog() == DialogResult.OK && openFileDialog1.FileName != ("openFileDialog1"))
            {
                txtKeystore.Text = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// Saves the current field values as defaults for the next launch, including the password
        /// encrypted for the current user. The endpoint and the one-time token are not saved.
        /// </summary>
        private void btnSaveAsDefault_Click(object sender, EventArgs e)
        {
            // Only these six values are written. Settings.Default keeps them in memory until Save
            // stores them for the current user.
            Settings.Default["Keystore"] = txtKeystore.Text;
            Settings.Default["InputXMLFile"] = txtXMLFile.Text;
            Settings.Default["SignedXMLFile"] = txtSignedFile.Text;
            Settings.Default["Email"] = txtEmail.Text;
            Settings.Default["ABRP"] = txtABRP.Text;
            // The password is stored only in its encrypted, Base64 form, which UnprotectPassword
            // reverses at the next load.
            Settings.Default["Password"] = ProtectPassword(txtPassword.Text);
            Settings.Default.Save();
        }

        /// <summary>
        /// The saved password is encrypted for the current user (DPAPI), never kept as plain text.
        /// </summary>
        private static string ProtectPassword(string password)
        {
            // The text goes UTF-8 bytes, then DPAPI-encrypted bytes for the current Windows user,
            // then Base64, so the result fits in a string setting. Another user account cannot
            // decrypt it.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// A saved value that does not decrypt for this user (an older plain-text one, say) gives
        /// an empty password field.
        /// </summary>
        private static string UnprotectPassword(string saved)
        {
            try
            {
                // This reverses the protect steps in order: Base64 to bytes, DPAPI decrypt, then
                // UTF-8. Plain text makes FromBase64String throw, and a value encrypted for
                // another user makes Unprotect throw; the catch below handles both.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(saved), null, DataProtectionScope.CurrentUser));
            }
            catch
            {
                return string.Empty;
            }
        }

        private void cmbEndpoint_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void cmbEndpoint_SelectedIndexChanged_1(object sender, EventArgs e)
        {

        }

        private void label1_Click(object sender, EventArgs e)
        {

        }
    }
}
