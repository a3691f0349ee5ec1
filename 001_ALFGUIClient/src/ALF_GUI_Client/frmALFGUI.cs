/*
 * A Windows Forms window for submitting a payload. It collects a keystore path, an input XML path,
 * a signed-file path, an email address, an ABRP, a password, an optional one-time token and an
 * endpoint. On Submit, isValid must pass first. The field values are then copied into locals, and
 * a BackgroundWorker loads a certificate from the keystore, signs the input XML into the signed
 * file and hands that file to TestHarnessProcessor.ProcessFile. The returned id or a per-exception
 * message is shown in txtOutput. Field defaults are read from application settings on Load and
 * written by Save as Default, with the password encrypted for the current Windows user.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ALF_GUI_Client.ALFService;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using au.gov.aldetix.auth.KeyStore.Exceptions;

namespace ALF_GUI_Client
{
    public partial class frmALFGUI : Form
    {
        /// <summary>
        /// InitializeComponent builds the controls and wires every handler below, including Load,
        /// so saved defaults fill the fields before the form is first shown.
        /// </summary>
        public frmALFGUI()
        {
            InitializeComponent();
        }

        private void btnInputXML_Click(object sender, EventArgs e)
        {
            openFileDialog1.Multiselect = false;
            openFileDialog1.DefaultExt = "xml";
            // The designer sets FileName to "openFileDialog1". If that value is still there, or the
            // dialog is cancelled, no file has been chosen, so the text box is left as it was.
            if (openFileDialog1.ShowDialog() == DialogResult.OK && openFileDialog1.FileName != "openFileDialog1")
            {
                txtXMLFile.Text = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// The chosen path is where the signed XML is written; the worker in btnSubmit_Click
        /// deletes any existing file at that path before signing.
        /// </summary>
        private void btnSignedFile_Click(object sender, EventArgs e)
        {
            saveFileDialog1.ShowDialog();
            txtSignedFile.Text = saveFileDialog1.FileName;
        }

        bool IsValidEmail(string email)
        {
            try
            {
                System.Net.Mail.MailAddress addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Each check runs even after an earlier one fails, so every faulty field gets its error
        /// icon in one pass. Clear removes icons left by the previous attempt. Paths are only
        /// checked for being non-empty, so a wrong path shows up later as an exception from the
        /// worker. The one-time token is not checked at all. Returns true only if no check set
        /// isInvalid.
        /// </summary>
        private bool isValid()
        {
            errorProvider1.Clear();
            bool isInvalid = false;

            // The combo box uses DropDownList, so the user cannot type a value, and SelectedItem
            // stays null until an item is picked.
            if (cmbEndpoint.SelectedItem == null)
            {
                errorProvider1.SetError(cmbEndpoint, "You must choose an endpoint to submit your payload to");
                isInvalid = true;
            }
            if (!IsValidEmail(txtEmail.Text))
            {
                errorProvider1.SetError(txtEmail, "You must enter a valid email address");
                isInvalid = true;
            }
            if (txtABRP.Text == string.Empty)
            {
                errorProvider1.SetError(txtABRP, "You must enter your ABRP");
                isInvalid = true;
            }

            if (txtPassword.Text == string.Empty)
            {
                errorProvider1.SetError(txtPassword, "You must enter your ABRP password");
                isInvalid = true;
            }

            if (txtSignedFile.Text == string.Empty)
            {
                errorProvider1.SetError(txtSignedFile, "You enter a name for the signed file");
                isInvalid = true;
            }

            if (txtXMLFile.Text == string.Empty)
            {
                errorProvider1.SetError(txtXMLFile, "You must choose the Input XML file");
                isInvalid = true;
            }

            if (txtKeystore.Text == string.Empty)
            {
                errorProvider1.SetError(txtKeystore, "You must choose the keystore file to use");
                isInvalid = true;
            }

            return !isInvalid;
        }

        private void btnSubmit_Click(object sender, EventArgs e)
        {
            
            //starting a new transaction - clear the output
            txtOutput.Clear();
            txtOutput.Invalidate();
            

            // Returning here happens before the loader is shown and the button is disabled, so a
            // failed validation leaves the form fully usable.
            if (!isValid())
            {
                return;
            }

            picLoader.Visible = true;
            // One submission at a time: the button is enabled again when this one completes.
            btnSubmit.Enabled = false;
            // The password is copied character by character into a SecureString, which the DoWork
            // lambda captures and passes to GetCertificate.
            SecureString s = new SecureString();
            Array.ForEach<char>(txtPassword.Text.ToArray(), s.AppendChar);

            BackgroundWorker b = new BackgroundWorker();

            // Every control value is read here on the UI thread, because DoWork runs on a worker
            // thread and reads only these captured locals. isValid has already ensured
            // SelectedItem is not null, so ToString is safe to call; the value is the item text,
            // for example "CALVETO".
            string strService = cmbEndpoint.SelectedItem.ToString();
            string strKeyStore = txtKeystore.Text;
            string strABRP = txtABRP.Text;
            string strSignedFile = txtSignedFile.Text;
            string strXMLFile = txtXMLFile.Text;
            string strEmail = txtEmail.Text;
            string strOneTimeToken = txtOneTimeToken.Text;

            // new Guid() equals Guid.Empty. g keeps that value unless ProcessFile returns, so the
            // completion handler treats Empty as "no id". DoWork writes g through the closure, and
            // RunWorkerCompleted reads it only after DoWork has finished.
            Guid g = new Guid();

            //We'll move the web service operation to the event handler for a background thread, so there is processing feedback (beginning with showing the animated gif)
            //and so the UI isn't hanging while the operation completes
            b.DoWork +=(object o, DoWorkEventArgs args) =>
            {
                // The steps run in order: load the certificate, remove the old signed file, sign,
                // then process. An exception at any step skips the rest and reaches
                // RunWorkerCompleted as args.Error.
                TestHarnessProcessor p = new TestHarnessProcessor();
                var userTokenHandler = p.GetCertificate(strKeyStore, strABRP, s);

                if (File.Exists(strSignedFile)) File.Delete(strSignedFile);

                // The signed output at strSignedFile, not the original input XML, is what
                // ProcessFile receives on the next line.
                CertificateSigner.SignXmlFile(strXMLFile, strSignedFile, userTokenHandler);
                // strService is the selected endpoint text, passed along with the signed file, the
                // email, the token and the certificate handler.
                g = p.ProcessFile(strSignedFile, strEmail, strOneTimeToken, userTokenHandler, strService);
            };

            //when the web service call is complete (successful or not), we can reset the UI
            b.RunWorkerCompleted += (object o, RunWorkerCompletedEventArgs args) =>
            {
                // The worker was started from the UI thread, so this handler runs back on it. That
                // makes it correct to touch controls here, and it resets the loader and the button
                // whether the work succeeded or failed.
                picLoader.Visible = false;
                btnSubmit.Enabled = true;

                //if all goes well, we want to print out the Request UUID
                if (g != Guid.Empty)
                {
                    txtOutput.Text = g.ToString() + " successfully submitted.";
                }

                // args.Error holds whatever DoWork threw. Rethrowing it lets the typed catch
                // clauses below choose the message. Each clause writes the same two lines to the
                // console and appends them to txtOutput after the success text, if any.
                if (args.Error != null)
                {
                    try
                    {
                        throw args.Error;
                    }
                    catch(FileNotFoundException ex)
                    {
                        Console.WriteLine("{0}An error occurred while trying to load a file. Details below:",Environment.NewLine);
                        Console.WriteLine(ex.Message);
                        
                        txtOutput.AppendText(Environment.NewLine +
                                 "An error occurred while trying to load a file. Details below:");
                        txtOutput.AppendText(Environment.NewLine +
                                 ex.Message);
                    }
                    catch(NoSuchAliasException ex)
                    {
                        Console.WriteLine("{0}An error occurred trying to load the AusKey you provided. Details below:", Environment.NewLine);
                        Console.WriteLine(ex.Message);
                        
                        txtOutput.AppendText(Environment.NewLine +
                                 "An error occurred trying to load the AusKey you provided. Details below:");
                        txtOutput.AppendText(Environment.NewLine +
                                 ex.Message);
                    }
                    catch (IncorrectPasswordException ex)
                    {
                        Console.WriteLine("{0}An error occurred with the password used to get the AusKey from the certificate store. Details below:", Environment.NewLine);
                        Console.WriteLine(ex.Message);

                        txtOutput.AppendText(Environment.NewLine +
                                 "An error occurred with the password used to get the AusKey from the certificate store. Details below:");
                        txtOutput.AppendText(Environment.NewLine +
                                 ex.Message);
                    }
                    catch (KeyStoreNotFoundException ex)
                    {
                        Console.WriteLine("{0}An error occurred while trying to load the certificate store. Details below:", Environment.NewLine);
                        Console.WriteLine(ex.Message);

                        txtOutput.AppendText(Environment.NewLine +
                                 "An error occurred while trying to load the certificate store. Details below:");
                        txtOutput.AppendText(Environment.NewLine +
                                 ex.Message);
                    }
                    catch (System.ServiceModel.FaultException<ALFService.ServiceFault> ex)
                    {
                        Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                        Console.WriteLine(ex.Detail.ErrorMessage);
                        
                        txtOutput.AppendText(Environment.NewLine + 
                            "An error occurred while trying to invoke the service. Details below:");
                        txtOutput.AppendText(Environment.NewLine +
                            ex.Detail.ErrorMessage);
                    }
                    catch (System.ServiceModel.FaultException<CALVETO.ServiceFault> ex)
                    {
                        Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                        Console.WriteLine(ex.Detail.ErrorMessage);

                        txtOutput.AppendText(Environment.NewLine +
                            "An error occurred while trying to invoke the service. Details below:");
                        txtOutput.AppendText(Environment.NewLine +
                            ex.Detail.ErrorMessage);
                    }
                    catch (System.ServiceModel.FaultException<AntennaService.ServiceFault> ex)
                    {
                        Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                        Console.WriteLine(ex.Detail.ErrorMessage);

                        txtOutput.AppendText(Environment.NewLine +
                            "An error occurred while trying to invoke the service. Details below:");
                        txtOutput.AppendText(Environment.NewLine +
                            ex.Detail.ErrorMessage);
                    }
                    catch (System.ServiceModel.FaultException<SiteReference.ServiceFault> ex)
                    {
                        Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                        Console.WriteLine(ex.Detail.ErrorMessage);
                        
                        txtOutput.AppendText(Environment.NewLine + 
                            "An error occurred while trying to invoke the service. Details below:");
                        txtOutput.AppendText(Environment.NewLine +
                            ex.Detail.ErrorMessage);
                    }
                    catch (System.ServiceModel.FaultException<PTS900StationRegistration.ServiceFault> ex)
                    {
                        Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                        Console.WriteLine(ex.Detail.ErrorMessage);

                        txtOutput.AppendText(Environment.NewLine +
                            "An error occurred while trying to invoke the service. Details below:");
                        txtOutput.AppendText(Environment.NewLine +
                            ex.Detail.ErrorMessage);
                    }
                    catch (System.ServiceModel.FaultException<DeviceRego10.ServiceFault> ex)
                    {
                        Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                        Console.WriteLine(ex.Detail.ErrorMessage);

                        txtOutput.AppendText(Environment.NewLine +
                            "An error occurred while trying to invoke the service. Details below:");
                        txtOutput.AppendText(Environment.NewLine +
                            ex.Detail.ErrorMessage);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("{0}An error occurred. Details below:",Environment.NewLine);
                        Console.WriteLine(ex.Message);

                        txtOutput.AppendText(Environment.NewLine +
                            "An error occurred. Details below:");
                        txtOutput.AppendText(Environment.NewLine +
                            ex.Message);
                    }
                }
            };

            // RunWorkerAsync returns at once, so this handler ends while the worker is still
            // running; the UI is reset only by RunWorkerCompleted.
            b.RunWorkerAsync();
        }

        private void frmALFGUI_Load(object sender, EventArgs e)
        {
            // The setting keys must match the ones written in btnSaveAsDefault_Click, or saved defaults
            // will not come back on the next start.
            txtKeystore.Text = Properties.Settings.Default["Keystore"].ToString();
            txtXMLFile.Text = Properties.Settings.Default["InputXMLFile"].ToString();
            txtSignedFile.Text = Properties.Settings.Default["SignedXMLFile"].ToString();
            txtEmail.Text = Properties.Settings.Default["Email"].ToString();
            txtABRP.Text = Properties.Settings.Default["ABRP"].ToString();
            // The saved value is the Base64 DPAPI text written by ProtectPassword;
            // UnprotectPassword turns it back into the plain password, or an empty field if it
            // cannot.
            txtPassword.Text = UnprotectPassword(Properties.Settings.Default["Password"].ToString());
        }

        /// <summary>
        /// Uses the same openFileDialog1 settings as the input XML button, including the "xml"
        /// default extension.
        /// </summary>
        private void btnKeystore_Click(object sender, EventArgs e)
        {
            openFileDialog1.Multiselect = false;
            openFileDialog1.DefaultExt = "xml";
            // Same check as in btnInputXML_Click, because both buttons share openFileDialog1 and
            // its FileName: a cancel here must not take the path last picked for the input XML.
            if (openFileDialog1.ShowDialog() == DialogResult.OK && openFileDialog1.FileName != "openFileDialog1")
            {
                txtKeystore.Text = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// Saves every text field except the one-time token. The endpoint selection is not stored
        /// either, so the user has to pick it again after a restart. Save persists the values to
        /// the user's settings file.
        /// </summary>
        private void btnSaveAsDefault_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default["Keystore"] = txtKeystore.Text;
            Properties.Settings.Default["InputXMLFile"] = txtXMLFile.Text;
            Properties.Settings.Default["SignedXMLFile"] = txtSignedFile.Text;
            Properties.Settings.Default["Email"] = txtEmail.Text;
            Properties.Settings.Default["ABRP"] = txtABRP.Text;
            Properties.Settings.Default["Password"] = ProtectPassword(txtPassword.Text);
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// The saved password is encrypted for the current user (DPAPI), never kept as plain text.
        /// </summary>
        private static string ProtectPassword(string password)
        {
            // Converts the text to UTF-8 bytes, encrypts them with no extra entropy, and stores
            // the result as Base64 so it fits a string setting. Only the same Windows user can
            // decrypt it. For example, "abc" becomes 3 bytes before encryption.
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
                // Undoes ProtectPassword in reverse order: Base64 decode, unprotect with the same
                // null entropy and CurrentUser scope, then UTF-8 decode. A FormatException from
                // text that is not Base64 and a CryptographicException from data that does not
                // decrypt both end in the catch below.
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

        /// <summary>
        /// InitializeComponent wires this handler to cmbEndpoint.SelectedIndexChanged. It does
        /// nothing, so the endpoint choice matters only when btnSubmit_Click reads SelectedItem.
        /// </summary>
        private void cmbEndpoint_SelectedIndexChanged_1(object sender, EventArgs e)
        {

        }
    }
}
