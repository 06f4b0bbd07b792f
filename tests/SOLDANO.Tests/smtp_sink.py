# SMTP sink for the mail test, on Debian's python3-aiosmtpd: prints each message's recipients,
# decoded subject and body, and runs until its standard input closes.
import email
import sys
from email import policy

from aiosmtpd.controller import Controller


class Handler:
    async def handle_DATA(self, server, session, envelope):
        msg = email.message_from_bytes(envelope.content, policy=policy.default)
        body = msg.get_body(("html", "plain"))
        print("RCPT:", ",".join(envelope.rcpt_tos))
        print("SUBJECT:", msg["subject"])
        print("BODY:", body.get_content() if body else "")
        print("END", flush=True)
        return "250 OK"


controller = Controller(Handler(), hostname="127.0.0.1", port=int(sys.argv[1]))
controller.start()
print("READY", flush=True)
sys.stdin.read()
controller.stop()
