/*
 * Keeps a reactive list of the player's pending mail, refilled from repository data, and mirrors
 * its size into an observable count. The constructor's subscription pushes every size change of
 * the list into mailCount, which MailCount, MailCountAsObservable and GetTotalMailCount all read.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

using static DorroRa.Repository;

namespace DorroRa
{
    public class MailBox
    {
        UniRx.ReactiveCollection<Repository.Mail> _mailBoxes = new UniRx.ReactiveCollection<Repository.Mail>();
        ReactiveProperty<int> mailCount = new ReactiveProperty<int>();

        public MailBox()
        {
            // Passing true also emits the current size at once, so mailCount starts at 0.
            _mailBoxes.ObserveCountChanged(true).Subscribe(count =>
            {
                this.mailCount.Value = count;
            });
        }

        public Collection<Repository.Mail> List { get{ return _mailBoxes; } }

        public int MailCount
        {
            get
            {
                return mailCount.Value;
            }
            // A value set here lasts only until the list next changes size.
            set
            {
                mailCount.Value = value;
            }
        }

        public IObservable<int> MailCountAsObservable()
        {
            return mailCount;
        }

        public int GetTotalMailCount()
        {
            return mailCount.Value;
        }

        /// <summary>
        /// Rebuilds the list from the player's received mail, skipping expired mail and mail already accepted.
        /// </summary>
        public void SyncMailBox()
        {
            // Clear pushes 0, then each Add pushes the next size.
            _mailBoxes.Clear();
            foreach( var probablyMail in Repository.Data.player.received_mails )
            {
                if( probablyMail.is_received )
                    continue;
                if( probablyMail.keep_infinite == 0 && probablyMail.expire_date < DateTime.Now )
                    continue;
                _mailBoxes.Add(probablyMail);
            }
        }
    }

}
