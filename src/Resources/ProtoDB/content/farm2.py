"""The farm2 part's content records (see make_protodb.py for how to write them)."""

RECORDS = []
