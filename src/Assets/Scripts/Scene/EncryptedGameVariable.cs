/*
 * Holds one value as an encrypted string, with the type chosen at construction deciding how text
 * written to EncryptedVariable is parsed before it is encrypted. Each typed getter decrypts the
 * same stored string with a different Encryption routine on every read, and nothing decrypted is
 * cached.
 */
using TALNETRO;

public class EncryptedGameVariable
{
    /// <summary>
    /// Fixed by the constructor; it only picks which Parse call the setter runs and does not affect
    /// the getters.
    /// </summary>
    private ENCRYPTTYPE _type;

    private string _encryptedVariable;

    public EncryptedGameVariable(ENCRYPTTYPE type)
    {
        _type = type;
    }

    /// <summary>
    /// Write-only: text that does not fit the chosen type makes Parse throw (int.Parse("3.5")
    /// throws for INT), and a type value matching no branch leaves the previous encrypted string
    /// unchanged.
    /// </summary>
    public string EncryptedVariable
    {
        set
        {
            if (_type == ENCRYPTTYPE.DOUBLE)
            {
                _encryptedVariable = Encryption.Encrypt("<encryption-password>", "<encryption-salt>", double.Parse(value));
            }
            else if (_type == ENCRYPTTYPE.FLOAT)
            {
                _encryptedVariable = Encryption.Encrypt("<encryption-password>", "<encryption-salt>", float.Parse(value));
            }
            else if (_type == ENCRYPTTYPE.INT)
            {
                _encryptedVariable = Encryption.Encrypt("<encryption-password>", "<encryption-salt>", int.Parse(value));
            }
            else if (_type == ENCRYPTTYPE.LONG)
            {
                _encryptedVariable = Encryption.Encrypt("<encryption-password>", "<encryption-salt>", long.Parse(value));
            }
            else if (_type == ENCRYPTTYPE.STRING)
            {
                _encryptedVariable = Encryption.Encrypt("<encryption-password>", "<encryption-salt>", value);
            }
        }
    }

    /// <summary>
    /// The getters do not check _type, so callers pick the getter that matches the constructor's
    /// type.
    /// </summary>
    public double GetDecryptedDouble
    {
        get
        {
            return Encryption.DecryptDouble("<encryption-password>", "<encryption-salt>", _encryptedVariable);
        }
    }

    public float GetDecryptedFloat
    {
        get
        {
            return Encryption.DecryptFloat("<encryption-password>", "<encryption-salt>", _encryptedVariable);
        }
    }

    public int GetDecryptedInt
    {
        get
        {
            return Encryption.DecryptInt("<encryption-password>", "<encryption-salt>", _encryptedVariable);
        }
    }

    public long GetDecryptedLong
    {
        get
        {
            return Encryption.DecryptLong("<encryption-password>", "<encryption-salt>", _encryptedVariable);
        }
    }

    public string GetDecrypted
    {
        get
        {
            return Encryption.Decrypt("<encryption-password>", "<encryption-salt>", _encryptedVariable);
        }
    }
}
