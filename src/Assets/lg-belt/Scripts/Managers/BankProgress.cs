/*
 * Shows the player's bank ticket total as a number and as a row of progress objects lit in tiers,
 * and keeps the stored encrypted total in step. UpdateBankTickets decrypts the stored total and an
 * encrypted amount, adds or subtracts them, encrypts and saves the result, then calls
 * UpdateProgress to redraw. Update instead polls a shared flag each frame and redraws from the
 * stored total when it no longer matches the last drawn value. OnEnable must run first, since it
 * builds the progress object array that the other methods walk.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

public class BankProgress : MonoBehaviour {

        /// <summary>
        /// Tier thresholds: zero lights no objects, a positive total below STEP_2 lights one, a
        /// total in [STEP_n, STEP_n+1) lights the first n, and STEP_7 or more lights them all.
        /// </summary>
        private const long STEP_1 = 0;
        private const long STEP_2 = 50000;
        private const long STEP_3 = 100000;
        private const long STEP_4 = 200000;
        private const long STEP_5 = 300000;
        private const long STEP_6 = 400000;
        private const long STEP_7 = 500000;

	public Animator TicketAnimator;
	public Text TicketAmount;
	
	private GameObject[] _ticketsProgress;
	private AutoActiveParticle _particle;

	/// <summary>
	/// Last total drawn by UpdateProgress; Update compares the stored total against it to skip
	/// redundant redraws.
	/// </summary>
	private long ticketAmountNum;

	void OnEnable()
	{
		if(_particle == null)
		{
			// Fetched lazily and cached; the particle is switched off every time the object is
			// enabled.
			_particle = ForegroundManager.Instance.ticketParticleBank;
		}
		if(_particle != null)
		{
			_particle.ToggleParticle(false);
		}					
		
		// Built only once: finds the children named Tickets1 to TicketsN under the Tickets child,
		// N being its child count, and hides each of them.
		if(_ticketsProgress == null)
		{
			Transform cylinder = transform.Find("Tickets").transform;
			_ticketsProgress = new GameObject[cylinder.childCount];
			for(int i=0;i<_ticketsProgress.Length;i++)
			{
				_ticketsProgress[i] = cylinder.Find("Tickets" + (i+1)).gameObject;
				_ticketsProgress[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// amount is an encrypted string in the same format as PlayerProfile.BankTickets; it is
	/// decrypted, added or subtracted by isSubtract, and the result is encrypted back before the
	/// redraw. Example: a stored 40000 plus 15000 gives 55000, which lights two objects.
	/// </summary>
	public void UpdateBankTickets(bool showParticle, string amount, bool isSubtract = false)
	{
		long bankTickets = 0;
		if(!isSubtract)
		{
			bankTickets = Encryption.DecryptLong("HASH_KEY_PLACEHOLDER", "VALUE_KEY_PLACEHOLDER", PlayerProfile.BankTickets)
				+ Encryption.DecryptLong("HASH_KEY_PLACEHOLDER", "VALUE_KEY_PLACEHOLDER", amount);
		}
		else
		{
			bankTickets = Encryption.DecryptLong("HASH_KEY_PLACEHOLDER", "VALUE_KEY_PLACEHOLDER", PlayerProfile.BankTickets)
				- Encryption.DecryptLong("HASH_KEY_PLACEHOLDER", "VALUE_KEY_PLACEHOLDER", amount);
		}				

		PlayerProfile.BankTickets = Encryption.Encrypt("HASH_KEY_PLACEHOLDER", "VALUE_KEY_PLACEHOLDER", bankTickets);

		UpdateProgress(bankTickets);

		if(showParticle)
		{
			PlayEffect();
		}
	}
	
	public void HideTickets()
	{
		for(int i=0;i<_ticketsProgress.Length;i++)
		{
			_ticketsProgress[i].SetActive(false);
		}
	}
	
	void UpdateProgress(long amount)
	{
        ticketAmountNum = amount;

		// Example: 120000 falls in [STEP_3, STEP_4), so indices 0 to 2 are active and the rest are
		// hidden.
		TicketAmount.text = Conversion.AddCommas(amount);
		
		for(int i=0;i<_ticketsProgress.Length;i++)
		{
			if(amount == STEP_1)
			{
				_ticketsProgress[i].SetActive(false);
			}
			else if(amount > STEP_1 && amount < STEP_2)
			{
				if(i == 0)
				{
					_ticketsProgress[i].SetActive(true);
				} 
				else
				{
					_ticketsProgress[i].SetActive(false);
				}
			}
			else if(amount >= STEP_2 && amount < STEP_3)
			{
				if(i <= 1)
				{
					_ticketsProgress[i].SetActive(true);
				} 
				else
				{
					_ticketsProgress[i].SetActive(false);
				}
			}
			else if(amount >= STEP_3 && amount < STEP_4)
			{
				if(i <= 2)
				{
					_ticketsProgress[i].SetActive(true);
				} 
				else
				{
					_ticketsProgress[i].SetActive(false);
				}
			}
			else if(amount >= STEP_4 && amount < STEP_5)
			{
				if(i <= 3)
				{
					_ticketsProgress[i].SetActive(true);
				} 
				else
				{
					_ticketsProgress[i].SetActive(false);
				}
			}
			else if(amount >= STEP_5 && amount < STEP_6)
			{
				if(i <= 4)
				{
					_ticketsProgress[i].SetActive(true);
				} 
				else
				{
					_ticketsProgress[i].SetActive(false);
				}
			}
			else if(amount >= STEP_6 && amount < STEP_7)
			{
				if(i <= 5)
				{
					_ticketsProgress[i].SetActive(true);
				} 
				else
				{
					_ticketsProgress[i].SetActive(false);
				}
			}
			else
			{
				_ticketsProgress[i].SetActive(true);
			}
		}
	}

	void PlayEffect()
	{
		// When OnEnable found no particle, the sound and the Open animation are skipped as well.
		if(_particle != null)
		{		
			// play sound
			AudioManager.Play("Audio/SFX/Shell/Accuracy fx", SoundType.SFX, 0.5f, null, false, false, false, 2);

			// play particle
			_particle.ToggleParticle(true);
			
			// Play this animation
			TicketAnimator.Play("Open");
		}
	}

    void Update()
    {
        // When the shared flag is set, the stored total is redrawn only if it differs from the
        // last drawn value; the flag is cleared in both cases.
        if(PlatformSharedDataManager.Instance.BankTicketsNeedUpdate)
        {
            long bankTickets = Encryption.DecryptLong("HASH_KEY_PLACEHOLDER", "VALUE_KEY_PLACEHOLDER", PlayerProfile.BankTickets);

            if(ticketAmountNum != bankTickets)
            {
                UpdateProgress(bankTickets);
            }

                   PlatformSharedDataManager.Instance.BankTicketsNeedUpdate = false;
        }
    }
}
