/*
 * Runs password-based operations on keys and key stores while keeping the password's time as plain
 * characters in memory short. Each public method follows one pattern. It pins a zero-filled char
 * array the length of the password, copies the SecureString into it through a temporary BSTR that
 * is zeroed and freed at once, and runs one BouncyCastle call on the array. It then overwrites the
 * array with nulls and unpins it. The work and the clean-up are passed as pairs to nested
 * ExecuteCodeWithGuaranteedCleanup calls, so the BSTR is released before the outer work goes on
 * and the array is wiped even if the work throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using au.gov.aldetix.auth.CryptoOps.Exceptions;


namespace au.gov.aldetix.auth.CryptoOps {
    /// <summary>
    /// Holds no mutable state; each method works only on its arguments and locals.
    /// </summary>
    internal static class SecurePasswordOperations {
        #region [ PRIVATE FUNCTIONS ]
        // The count is stored with each encrypted key, so keys written with an older count still
        // decrypt. The scheme stays PKCS#12 SHA-1/3DES, the one the keystore files and the
        // PKCS#12 export are read with.
        private const int STOREKEY_ITERATION_COUNT = 100000;

        /// <summary>
        /// Requires at least 8 characters, all in the ASCII range, with at least one lowercase
        /// letter, one uppercase letter, and one digit or punctuation mark. The if/else chain puts
        /// each character in one class at most, and symbols such as + fall in none. For example,
        /// Passw0rd passes, password1 fails for lack of an uppercase letter, and Password+ fails
        /// because + is a math symbol, not punctuation.
        /// </summary>
        private static bool PasswordMatchesPolicy(char[] pwd) {
            Boolean numMatch = false;
            Boolean upper = false;
            Boolean lower = false;
            // Checked before the loop, so a short password returns false without being scanned.
            if (pwd.Length < 8) {
                return false;
            }
            foreach (char c in pwd) {
                // Any character above 127 rejects the whole password at once, whatever else it
                // holds.
                if (c > 127 || c < 0) {
                    return false;
                }
                if (Char.IsLower(c))
                    lower = true;
                else if (Char.IsUpper(c))
                    upper = true;
                else if (Char.IsNumber(c) || Char.IsPunctuation(c))
                    numMatch = true;
            }
            // All three flags must be set; lowercase and uppercase letters alone still give false.
            if (lower) {
                if (upper) {
                    return numMatch;
                }
            }
            return false;
        }
        #endregion [ PRIVATE FUNCTIONS ]

        #region [ PUBLIC FUNCTIONS ]
        /// <summary>
        /// Checks a SecureString against the policy; the plain copy exists only inside the guarded
        /// region and is wiped before the result is returned.
        /// </summary>
        public static bool PasswordMatchesPolicy(SecureString password) {
            bool r = false;
            int length = password.Length;
            // Makes a char array of exactly password.Length null characters to receive the copy;
            // the same length bounds both the copy loop and the wipe loop.
            string insecure = new string('\0', length);
            char[] insecurePassword = insecure.ToCharArray();
            GCHandle pinnedArray = new GCHandle();

            
            // The first delegate does the work and the second is the clean-up, which runs whether
            // the work completes or throws. The trailing null is the user data handed to the
            // clean-up, which ignores it.
            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(
                delegate {
                    RuntimeHelpers.PrepareConstrainedRegions();
                    // An empty try with the work in finally makes the pinning a constrained region
                    // that a thread abort cannot interrupt. pinnedArray is therefore set whenever
                    // the handle exists, and the clean-up can free it.
                    try { }
                    finally {
                        // Pinning keeps the array at one address, so the raw pointers used by the
                        // copy and wipe loops stay valid and the collector does not move the
                        // characters.
                        pinnedArray = GCHandle.Alloc(insecurePassword, GCHandleType.Pinned);
                    }
                    IntPtr passwordPtr = IntPtr.Zero;

                    RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(
                    delegate {
                        RuntimeHelpers.PrepareConstrainedRegions();
                        try { }
                        finally {
                            // SecureStringToBSTR decrypts the password into unmanaged memory;
                            // assigning it inside finally keeps the pointer from being lost
                            // between allocation and assignment.
                            passwordPtr = Marshal.SecureStringToBSTR(password);
                        }
                        unsafe {
                            char* s = (char*)passwordPtr;
                            char* d = (char*)(IntPtr)pinnedArray.AddrOfPinnedObject();
                            // Copies exactly length UTF-16 chars from the BSTR into the pinned
                            // array through raw pointers, so no managed string holding the
                            // password is created.
                            for (int index = 0; index < length; index++) {
                                d[index] = s[index];
                            }
                        }
                    },
                    delegate(object code, bool exceptionThrown) {
                        // Zeroes and frees the BSTR as soon as the copy ends, even if the copy
                        // threw; the pointer stays IntPtr.Zero if the conversion never ran.
                        if (passwordPtr != IntPtr.Zero)
                            Marshal.ZeroFreeBSTR(passwordPtr);
                    },
                    null);

                    // Runs after the inner block has released the BSTR, so here only the pinned
                    // array holds the plain password.
                    r = PasswordMatchesPolicy(insecurePassword);
                    
                },
                delegate(object code, bool exceptionThrown) {
                    // IsAllocated is false if pinning never happened, and then the wipe is
                    // skipped.
                    if (pinnedArray.IsAllocated) {
                        //  We're going to zero-out the pinned array containing the now insecure value of our
                        //  password.  That is, we're taking the pointer to the first element in the array.
                        //  Then, we're going to zero-out each element in the array
                        unsafe {
                            char* d = (char*)(IntPtr)pinnedArray.AddrOfPinnedObject();
                            for (int index = 0; index < length; index++) {
                                d[index] = '\0';
                            }
                        }
                        // Unpins only after the wipe, leaving the collector an array of null
                        // characters.
                        pinnedArray.Free();
                    }
                },
                null
            );
            return r;
        }

        /// <summary>
        /// Encrypts the key with PKCS#12 PBE using SHA-1 and three-key triple-DES, the caller's
        /// salt and STOREKEY_ITERATION_COUNT. The salt and count are stored in the returned
        /// structure, which lets DecryptPrivateKey reverse it with the password alone.
        /// </summary>
        public static EncryptedPrivateKeyInfo EncryptPrivateKey(AsymmetricKeyParameter privateKey, SecureString password, byte[] salt) {
            EncryptedPrivateKeyInfo kp = null;
            int length = password.Length;
            string insecure = new string('\0', length);
            char[] insecurePassword = insecure.ToCharArray();
            GCHandle pinnedArray = new GCHandle();


            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(
                delegate
                {
                    RuntimeHelpers.PrepareConstrainedRegions();
                    try { }
                    finally {
                        pinnedArray = GCHandle.Alloc(insecurePassword, GCHandleType.Pinned);
                    }
                    IntPtr passwordPtr = IntPtr.Zero;

                    RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(
                    delegate {
                        RuntimeHelpers.PrepareConstrainedRegions();
                        try { }
                        finally {
                            passwordPtr = Marshal.SecureStringToBSTR(password);
                        }
                        unsafe {
                            char* s = (char*)passwordPtr;
                            char* d = (char*)(IntPtr)pinnedArray.AddrOfPinnedObject();
                            for (int index = 0; index < length; index++) {
                                d[index] = s[index];
                            }
                        }
                    },
                    delegate(object code, bool exceptionThrown) {
                        if (passwordPtr != IntPtr.Zero)
                            Marshal.ZeroFreeBSTR(passwordPtr);
                    },
                    null);

                    // Any exception from this call leaves the method only after the clean-up has
                    // wiped the array; kp is returned only when it succeeds.
                    kp = EncryptedPrivateKeyInfoFactory.CreateEncryptedPrivateKeyInfo(
                        PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc,
                        insecurePassword,
                        salt,
                        STOREKEY_ITERATION_COUNT,
                        privateKey);
                },
                delegate(object code, bool exceptionThrown) {
                    if (pinnedArray.IsAllocated) {
                        //  We're going to zero-out the pinned array containing the now insecure value of our
                        //  password.  That is, we're taking the pointer to the first element in the array.
                        //  Then, we're going to zero-out each element in the array
                        unsafe {
                            char* d = (char*)(IntPtr)pinnedArray.AddrOfPinnedObject();
                            for (int index = 0; index < length; index++) {
                                d[index] = '\0';
                            }
                        }
                        pinnedArray.Free();
                    }
                },
                null
            );
            return kp;
        }
    
        /// <summary>
        /// Reverses EncryptPrivateKey by reading the algorithm, salt and iteration count from
        /// protectedPrivateKey, so only the password has to be supplied.
        /// </summary>
        public static AsymmetricKeyParameter DecryptPrivateKey(EncryptedPrivateKeyInfo protectedPrivateKey, SecureString password) {
            AsymmetricKeyParameter p = null;

            int length = password.Length;
            string insecure = new string('\0', length);
            char[] insecurePassword = insecure.ToCharArray();
            GCHandle pinnedArray = new GCHandle();

            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(
                delegate
                {
                    RuntimeHelpers.PrepareConstrainedRegions();
                    try { }
                    finally {
                        pinnedArray = GCHandle.Alloc(insecurePassword, GCHandleType.Pinned);
                    }
                    IntPtr passwordPtr = IntPtr.Zero;

                    RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(
                    delegate {
                        RuntimeHelpers.PrepareConstrainedRegions();
                        try { }
                        finally {
                            passwordPtr = Marshal.SecureStringToBSTR(password);
                        }
                        unsafe {
                            char* s = (char*)passwordPtr;
                            char* d = (char*)(IntPtr)pinnedArray.AddrOfPinnedObject();
                            for (int index = 0; index < length; index++) {
                                d[index] = s[index];
                            }
                        }
                    },
                    delegate(object code, bool exceptionThrown) {
                        if (passwordPtr != IntPtr.Zero)
                            Marshal.ZeroFreeBSTR(passwordPtr);
                    },
                    null);

                    PrivateKeyInfo kp;
                    // Only InvalidCipherTextException, the error BouncyCastle raises when
                    // decryption with the given password fails its check, becomes
                    // IncorrectPasswordException. Any other failure passes out unchanged, after
                    // the clean-up.
                    try {
                        //Decrypt the encrypted Private Key (password sensitive)
                        kp = PrivateKeyInfoFactory.CreatePrivateKeyInfo(
                        insecurePassword,
                        protectedPrivateKey);
                    }
                    catch (Org.BouncyCastle.Crypto.InvalidCipherTextException e) {
                        throw new IncorrectPasswordException(String.Empty, e);
                    }

                    //Create a formal Private Key object
                    p = PrivateKeyFactory.CreateKey(kp);
                },
                delegate(object code, bool exceptionThrown) {
                    if (pinnedArray.IsAllocated) {
                        //  We're going to zero-out the pinned array containing the now insecure value of our
                        //  password.  That is, we're taking the pointer to the first element in the array.
                        //  Then, we're going to zero-out each element in the array
                        unsafe {
                            char* d = (char*)(IntPtr)pinnedArray.AddrOfPinnedObject();
                            for (int index = 0; index < length; index++) {
                                d[index] = '\0';
                            }
                        }
                        pinnedArray.Free();
                    }
                },
                null
            );
            return p;
        }
    
        /// <summary>
        /// Parses the PKCS#12 store from the stream inside the guarded region, so the plain
        /// password is needed only while the Pkcs12Store constructor runs. The stream is read from
        /// its current position, and this method does not close it.
        /// </summary>
        public static Pkcs12Store LoadP12(System.IO.Stream stream, SecureString password) {		
            Pkcs12Store p = null;

            int length = password.Length;
            string insecure = new string('\0', length);
            char[] insecurePassword = insecure.ToCharArray();
            GCHandle pinnedArray = new GCHandle();

            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(
                delegate
                {
                    RuntimeHelpers.PrepareConstrainedRegions();
                    try { }
                    finally {
                        pinnedArray = GCHandle.Alloc(insecurePassword, GCHandleType.Pinned);
                    }
                    IntPtr passwordPtr = IntPtr.Zero;

                    RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(
                    delegate {
                        RuntimeHelpers.PrepareConstrainedRegions();
                        try { }
                        finally {
                            passwordPtr = Marshal.SecureStringToBSTR(password);
                        }
                        unsafe {
                            char* s = (char*)passwordPtr;
                            char* d = (char*)(IntPtr)pinnedArray.AddrOfPinnedObject();
                            for (int index = 0; index < length; index++) {
                                d[index] = s[index];
                            }
                        }
                    },
                    delegate(object code, bool exceptionThrown) {
                        if (passwordPtr != IntPtr.Zero)
                            Marshal.ZeroFreeBSTR(passwordPtr);
                    },
                    null);

                    p = new Pkcs12Store(stream, insecurePassword);
                },
                delegate(object code, bool exceptionThrown) {
                    if (pinnedArray.IsAllocated) {
                        //  We're going to zero-out the pinned array containing the now insecure value of our
                        //  password.  That is, we're taking the pointer to the first element in the array.
                        //  Then, we're going to zero-out each element in the array
                        unsafe {
                            char* d = (char*)(IntPtr)pinnedArray.AddrOfPinnedObject();
                            for (int index = 0; index < length; index++) {
                                d[index] = '\0';
                            }
                        }
                        pinnedArray.Free();
                    }
                },
                null
            );
            return p;
        }
    
        /// <summary>
        /// Derives PBE cipher parameters for algorithmOid from the password and the encoded
        /// pbeParameters, passing wrongPkcs12Zero to PbeUtilities unchanged.
        /// </summary>
        public static ICipherParameters GenerateCipherParameters(
            DerObjectIdentifier	algorithmOid,
            SecureString password,
            bool wrongPkcs12Zero,
            Asn1Encodable pbeParameters) {
            ICipherParameters icp = null;

            int length = password.Length;
            string insecure = new string('\0', length);
            char[] insecurePassword = insecure.ToCharArray();
            GCHandle pinnedArray = new GCHandle();

            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(
                delegate
                {
                    RuntimeHelpers.PrepareConstrainedRegions();
                    try { }
                    finally {
                        pinnedArray = GCHandle.Alloc(insecurePassword, GCHandleType.Pinned);
                    }
                    IntPtr passwordPtr = IntPtr.Zero;

                    RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(
                    delegate {
                        RuntimeHelpers.PrepareConstrainedRegions();
                        try { }
                        finally {
                            passwordPtr = Marshal.SecureStringToBSTR(password);
                        }
                        unsafe {
                            char* s = (char*)passwordPtr;
                            char* d = (char*)(IntPtr)pinnedArray.AddrOfPinnedObject();
                            for (int index = 0; index < length; index++) {
                                d[index] = s[index];
                            }
                        }
                    },
                    delegate(object code, bool exceptionThrown) {
                        if (passwordPtr != IntPtr.Zero)
                            Marshal.ZeroFreeBSTR(passwordPtr);
                    },
                    null);

                    icp = PbeUtilities.GenerateCipherParameters(
                        algorithmOid,
                        insecurePassword,
                        wrongPkcs12Zero,
                        pbeParameters);

                },
                delegate(object code, bool exceptionThrown) {
                    if (pinnedArray.IsAllocated) {
                        //  We're going to zero-out the pinned array containing the now insecure value of our
                        //  password.  That is, we're taking the pointer to the first element in the array.
                        //  Then, we're going to zero-out each element in the array
                        unsafe {
                            char* d = (char*)(IntPtr)pinnedArray.AddrOfPinnedObject();
                            for (int index = 0; index < length; index++) {
                                d[index] = '\0';
                            }
                        }
                        pinnedArray.Free();
                    }
                },
                null
            );
            // Set only when PbeUtilities returns; a failure leaves as an exception after the array
            // is wiped.
            return icp;
        }
    
        #endregion [ PUBLIC FUNCTIONS ]
    }
}
